/*
 * Each test builds a fresh scene through Host with its setting lines added to the defaults,
 * connects players as real TCP clients, sends them semicolon-ended commands and plays 0.02 s
 * frames until the expected reply or scene state appears. The tests check both what a player is
 * told and the objects themselves: tanks, crates and the NavMeshAgent. All tests share Host's one
 * server and player list, so they depend on the assembly attribute that turns off parallel test
 * runs.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>
/// The players' commands over real sockets, and the rules of the match.
/// </summary>
public class PlayerTests
{
    [Fact]
    public void NamesAreCutTo16AndPlayersLeavingTogetherLoseTheirTanks()
    {
        Host.Load();
        Player bob = Host.Join("bob")[0];
        // Made directly rather than through Join, because Join waits for the name exactly as sent,
        // while this test expects it cut to its first 16 letters.
        Player leaving = new Player("abcdefghijklmnopqrstuvwxyz", Host.port);
        // Read while the socket is still open, since index finds the client by this socket's local
        // endpoint.
        int index = leaving.index;
        Host.Until(() => ServerTCP.clients[index].name == "abcdefghijklmnop");
        Player carol = Host.Join("carol")[0];
        UIManager.Instance.StartGame();
        // Captured before the closes; a destroyed tank then compares equal to null, which is what
        // the Until below waits for.
        TankManager tank = leaving.tank, other = carol.tank;
        // Both sockets close before the sleep, so the server sees the two players leave together.
        leaving.client.Close();
        carol.client.Close();
        Thread.Sleep(200);
        Host.Until(() => tank == null && other == null);
        Assert.True(ServerTCP.clients[index].closing);
        // Only bob's tank is left.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<TankManager>());
    }

    [Fact]
    public void MoveDrivesWithinTheMapAndStopHalts()
    {
        Host.Load(0, "tankSpeed = 40");
        Player alice = Host.Match("alice", "bob")[0];
        // The target lies off the map, and the tank is expected to stop at (120, 0, 0): x is held
        // to 120 and z to 0.
        alice.Send("move|200|0|-5");
        Host.Until(() => Vector3.Distance(alice.tank.transform.position, new Vector3(120, 0, 0)) < 0.001f);
        alice.Send("status");
        string[] status = alice.Wait("status|").Split('|');
        // In a status reply, field 5 is x and field 7 is z, following the layout checked in the
        // malformed-command test.
        Assert.Equal(120, float.Parse(status[5]), 2);
        Assert.Equal(0, float.Parse(status[7]), 2);

        // A bare move is still expected to set the tank driving away from where it stands.
        alice.Send("move");
        Host.Until(() => Vector3.Distance(alice.tank.transform.position, new Vector3(120, 0, 0)) > 1);
        alice.Send("stop");
        Host.Until(() => alice.tank.GetComponent<NavMeshAgent>().isStopped);
        Vector3 stopped = alice.tank.transform.position;
        // One more second of frames must leave a stopped tank exactly where it was.
        Host.Play(1);
        Assert.Equal(stopped, alice.tank.transform.position);
    }

    [Fact]
    public void FuelBurnsEachSecondAndATankAtOneOrLessTakesNoMove()
    {
        Host.Load(0, "tankInitialFuel = 3", "tankInitialAmmo = 1");
        Player[] players = Host.Match("alice", "bob");
        TankManager alice = players[0].tank, bob = players[1].tank;
        players[0].Send("move|60|0|120");
        // With a starting fuel of 3, the gap between reaching 2 and reaching 1 is timed. The range
        // allows for the tick landing a frame or so late.
        Host.Until(() => alice.fuel == 2);
        float burnt = Time.time;
        Host.Until(() => alice.fuel == 1);
        Assert.InRange(Time.time - burnt, 0.99f, 1.03f);
        Vector3 waiting = bob.transform.position;
        // Bob started with the same fuel, so he should be at one or less by now. Waiting for the
        // status reply shows that his move was read before the half second is played.
        players[1].Send("move|60|0|60;status");
        players[1].Wait("status|");
        Host.Play(0.5f);
        Assert.Equal(waiting, bob.transform.position);

        Host.Until(() => alice.fuel == 0);
        Vector3 stopped = alice.transform.position;
        Host.Play(1);
        Assert.Equal(stopped, alice.transform.position);
    }

    [Fact]
    public void AShotSpendsAmmoFliesAtShotSpeedAndHitsTanksNearWhereItLands()
    {
        Host.Load(0, "tankInitialAmmo = 3");
        Player[] players = Host.Match("alice", "bob");
        Vector3 target = players[1].tank.transform.position;
        players[0].Send("fire|" + target.x + "|0|" + target.z);
        Host.Until(() => players[0].tank.ammo == 2);
        float fired = Time.time;
        // The expected time to the hit is about a third of tankFireRate after the ammo is taken,
        // plus the turret-to-target distance divided by shotSpeed, give or take 0.05 s.
        float flight = Vector3.Distance(players[0].tank.tank.turretPoint.position, target) / SettingsManager.shotSpeed;
        // Life going from 100 to 90 is the default damage of 10 that bob is told of below.
        Host.Until(() => players[1].tank.life == 90);
        Assert.InRange(Time.time - fired, SettingsManager.tankFireRate * 0.33f + flight - 0.05f, SettingsManager.tankFireRate * 0.33f + flight + 0.05f);
        Assert.Equal("damagetaken|10", players[1].Wait("damagetaken|"));
        players[0].Wait("youhavehitenemy" + players[1].index + "at|");
        Assert.Equal(1, players[0].tank.score);

        // After a second, a fire with no coordinates still spends ammo, taking it from 2 to 1.
        Host.Play(1);
        players[0].Send("fire");
        Host.Until(() => players[0].tank.ammo == 1);
    }

    [Fact]
    public void NoShotWhileOneIsInFlightOrWithoutAmmo()
    {
        Host.Load(0, "tankInitialAmmo = 2", "shotSpeed = 1000", "shotDamageRadius = 1");
        Player[] players = Host.Match("alice", "bob");
        Vector3 target = players[1].tank.transform.position;
        string fire = "fire|" + target.x + "|0|" + target.z;
        // Both fires arrive in one read. A status of 1 ammo shows that the second was refused
        // while the first was in flight.
        players[0].Send(fire + ";" + fire + ";status");
        Assert.Equal("1", players[0].Wait("status|").Split('|')[4]);
        players[1].Wait("damagetaken|10");
        Host.Play(1);
        // Has only looks past the last reply waited for, so this shows that bob took no second
        // hit.
        Assert.False(players[1].Has("damagetaken"));

        players[0].Send(fire);
        players[1].Wait("damagetaken|10");
        Host.Play(1);
        players[0].Send(fire + ";status");
        // A fire with no ammo left leaves the count at 0 and sends no damage.
        Assert.Equal("0", players[0].Wait("status|").Split('|')[4]);
        Host.Play(1);
        Assert.False(players[1].Has("damagetaken"));
    }

    [Fact]
    public void AShotLandingByAnAmmoCrateBlowsItUpAndItComesBackElsewhere()
    {
        // The damage radius of 500 reaches bob wherever he stands, so he is told of both the shot
        // and the crate's blast.
        Host.Load(0, "tankInitialAmmo = 1", "shotSpeed = 1000", "shotDamageRadius = 500");
        Player[] players = Host.Match("alice", "bob");
        Host.Play(0.1f);
        Consumable crate = UnityEngine.Object.FindObjectsOfType<Consumable>().First(c => c.ammo);
        players[0].Send("fire|" + crate.transform.position.x + "|0|" + crate.transform.position.z);
        Assert.Equal("damagetaken|10", players[1].Wait("damagetaken|"));
        // The second and larger damage follows the crate that the shot landed by.
        Assert.Equal("damagetaken|30", players[1].Wait("damagetaken|"));
        Host.Until(() => crate == null);
        // The blown-up crate is replaced, bringing the ammo crates back to three.
        Host.Until(() => UnityEngine.Object.FindObjectsOfType<Consumable>().Count(c => c.ammo) == 3);
    }

    [Fact]
    public void StatusAndRemedioAnswerMalformedCommandsAreIgnoredAndNoCommandIsLost()
    {
        // With no fuel burnt, the status reply's fuel stays at exactly 500.
        Host.Load(0, "tankInitialAmmo = 3", "tankFuelConsumptionPerSecond = 0");
        Player[] players = Host.Match("alice", "bob");
        Player alice = players[0];
        Vector3 at = alice.tank.transform.position;
        // Every command here before the final status is malformed or unknown: a non-numeric x, a
        // fire with two coordinates, a status with an argument, and an unknown word. Only the
        // final status may answer.
        alice.Send("move|x|0|1;fire|1|2;status|now;bogus;status");
        // The layout is status|index|life|fuel|ammo|x|y|z, with the floats in their default string
        // form.
        Assert.Equal("status|" + alice.index + "|100|500|3|" + at.x + "|" + at.y + "|" + at.z, alice.Wait("status|"));
        alice.Send("remedio");
        alice.Wait("Don't try to cheat!!!      (or do...)");
        Host.Play(1);
        // The cheat command must not move the tank or change its ammo.
        Assert.Equal(at, alice.tank.transform.position);
        Assert.Equal(3, alice.tank.ammo);

        // Two players' commands within one frame, and one command in two reads.
        alice.Send("status");
        players[1].Send("status");
        // Both commands reach the server before a frame is played, and each player must get its
        // own status.
        Thread.Sleep(200);
        players[1].Wait("status|" + players[1].index + "|");
        alice.Wait("status|" + alice.index + "|");
        // Half a command with no terminating semicolon. The frames in between must not drop it or
        // run it early.
        alice.client.GetStream().Write(System.Text.Encoding.UTF8.GetBytes("move|60|0"));
        Thread.Sleep(200);
        Host.Play(0.1f);
        alice.Send("|60");
        // Once "|60;" completes the command, the tank drives.
        Host.Until(() => Vector3.Distance(alice.tank.transform.position, at) > 1);
    }

    [Fact]
    public void ADestroyedTankIsToldItsKillerScoresAndItGoesASecondLater()
    {
        Host.Load(0, "tankInitialAmmo = 1", "shotSpeed = 1000", "shotDamage = 100", "shotDamageRadius = 1");
        Player[] players = Host.Match("alice", "bob");
        TankManager dead = players[1].tank;
        players[0].Send("fire|" + dead.transform.position.x + "|0|" + dead.transform.position.z);
        Host.Until(() => !dead.isAlive);
        float died = Time.time;
        players[1].Wait("youhavebeendestroyed");
        players[0].Wait("tank" + players[1].index + "wasdestroyed");
        // A kill is expected to be worth 2 points in total: 1 for the hit and 1 more for the
        // destruction.
        Assert.Equal(2, players[0].tank.score);

        // Damage to a tank that is already dead must not tell its player or add to the score.
        dead.TakeDamage(10, players[0].index);
        Host.Until(() => dead == null);
        // The dead tank is removed about one second after it died.
        Assert.InRange(Time.time - died, 0.95f, 1.1f);
        Assert.False(players[1].Has("damagetaken"));
        Assert.Equal(2, players[0].tank.score);
    }

    [Fact]
    public void EachTankIsToldOfTanksAndCratesWithinItsRadii()
    {
        // A radius of 500 for every kind puts the other tank and every crate in range.
        Host.Load(0, "tankEnemyPerceptionRadius = 500", "fuelCratePerception = 500", "ammoCratePerception = 500", "mineCratePerception = 500");
        Player[] players = Host.Match("alice", "bob");
        Vector3 bob = players[1].tank.transform.position;
        Assert.Equal("enemyspotted|" + players[1].index + "|" + bob.x + "|" + bob.y + "|" + bob.z + "|", players[0].Wait("enemyspotted|"));
        foreach (Consumable crate in UnityEngine.Object.FindObjectsOfType<Consumable>())
        {
            Vector3 at = crate.transform.position;
            // Wait only searches past the last match, so the crates are expected in the order that
            // FindObjectsOfType lists them.
            players[0].Wait((crate.fuel ? "fuel" : crate.ammo ? "ammo" : "mine") + "spotted|" + at.x + "|" + at.y + "|" + at.z);
        }
    }

    [Fact]
    public void CratesOnObstaclesMoveAndDrivingIntoOthersGivesFuelAmmoOrDamage()
    {
        // With no fuel burnt, the fuel crate's effect is exact: from 450 to 500. Ammo goes from 8
        // to 10.
        Host.Load(0, "tankSpeed = 40", "tankInitialFuel = 450", "tankFuelConsumptionPerSecond = 0", "tankInitialAmmo = 8");
        Player alice = Host.Match("alice", "bob")[0];
        Consumable moved = UnityEngine.Object.FindObjectsOfType<Consumable>()[0];
        Vector3 obstacle = UnityEngine.Object.FindObjectsOfType<StaticObstacles>()[0].transform.position;
        // A crate placed on an obstacle is expected to be moved off it within 0.1 s.
        moved.transform.position = obstacle;
        Host.Play(0.1f);
        Assert.NotEqual(obstacle, moved.transform.position);

        Drive(alice, c => c.fuel, "yougotfuel");
        Assert.Equal(500, alice.tank.fuel);
        Drive(alice, c => c.ammo, "yougotammo");
        Assert.Equal(10, alice.tank.ammo);
        Drive(alice, c => c.mine, "youhitamine");
        alice.Wait("damagetaken|20");
        // Picking up the ammo crate is followed by a new one, bringing the count back to three.
        Host.Until(() => UnityEngine.Object.FindObjectsOfType<Consumable>().Count(c => c.ammo) == 3);
    }

    /// <summary>
    /// Drives to the first crate of a kind, waits for the player to be told, then waits until the
    /// crate is destroyed.
    /// </summary>
    static void Drive(Player player, Func<Consumable, bool> kind, string told)
    {
        Consumable crate = UnityEngine.Object.FindObjectsOfType<Consumable>().First(kind);
        player.Send("move|" + crate.transform.position.x + "|0|" + crate.transform.position.z);
        player.Wait(told);
        Host.Until(() => crate == null);
    }
}
