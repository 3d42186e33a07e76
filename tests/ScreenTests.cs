/*
 * Drives the operator's screens in this process. Program.Operate clicks buttons and presses keys,
 * and the tests read the state of the UIManager and CameraManager singletons. The tests cover the
 * score ranking, switching between the top view and the tank-following view, the life and fuel
 * bar's placement, the end screen, and the keys that spawn, move and fire test tanks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The operator's scores, views, end screen and test helpers.
/// </summary>
public class ScreenTests
{
    [Fact]
    public void ScoresShowRanksFromOneAndAreSortedAgainAfterALandedShot()
    {
        Host.Load(0, "tankInitialAmmo = 1", "shotSpeed = 1000", "shotDamageRadius = 1");
        Player[] players = Host.Match("alice", "bob");
        Text[] rows = UIManager.Instance.scoreText;
        Program.Operate("click Scores");
        Assert.True(UIManager.Instance.showScoresPanel.activeSelf);
        Assert.StartsWith("1 - ", rows[0].text);
        Assert.StartsWith("2 - ", rows[1].text);

        // Both tanks start with no points, so the shooter is the one the panel ranks second. One
        // landed shot must lift it to the top with 1 point.
        Player second = rows[1].text.StartsWith("2 - alice") ? players[0] : players[1];
        Vector3 target = (second == players[0] ? players[1] : players[0]).tank.transform.position;
        second.Send("fire|" + target.x + "|0|" + target.z);
        Host.Until(() => rows[0].text.StartsWith("1 - " + second.tank.tank.name));
        Assert.EndsWith("(1 Pontos)", rows[0].text);
        Program.Operate("click Scores");
        // A second click hides the panel again.
        Assert.False(UIManager.Instance.showScoresPanel.activeSelf);
    }

    [Fact]
    public void F2FollowsTheNextTankAtEachPressAndF1GoesBackToTheTopView()
    {
        Host.Load();
        Host.Match("alice", "bob");
        CameraManager cameras = CameraManager.Instance;
        TankManager[] tanks = Object.FindObjectsOfType<TankManager>();
        for (int i = 0; i < 2; i++)
        {
            // Each press of F2 is expected to follow the tank at the next place in
            // FindObjectsOfType's list.
            Program.Operate("key F2");
            Host.Play(10);
            Assert.Equal(cameras.camera2, cameras.currentCamera);
            // After 10 seconds of frames, the following camera sits 12.5 above and 20 behind the
            // tank along z.
            Assert.True(Vector3.Distance(tanks[i].transform.position + new Vector3(0, 12.5f, -20), cameras.camera2.transform.position) < 0.1f);
            Assert.All(tanks, tank => Faces(tank.GetComponent<TankCanvasManager>().canvasPlayer, cameras.camera2));
        }

        Program.Operate("key F1");
        Host.Play(0.1f);
        Assert.Equal(cameras.camera1, cameras.currentCamera);
        Assert.All(tanks, tank => Faces(tank.GetComponent<TankCanvasManager>().canvasTop, cameras.camera1));
        UILife bar = tanks[0].uiLifeBar;
        Vector3 screen = cameras.camera1.WorldToScreenPoint(tanks[0].transform.position);
        // The bar sits 5 pixels left of and 12 up from the tank's screen point, with depth 0. A
        // tank straight ahead of the camera projects to (960, 540), so its bar would be at (955,
        // 552, 0).
        Assert.Equal(new Vector3(screen.x - 5, screen.y + 12, 0), bar.life.transform.position);
        // The fuel bar's fill is fuel divided by tankMaxFuel.
        Assert.Equal(tanks[0].fuel / SettingsManager.tankMaxFuel, bar.currentFuelImage.fillAmount, 0.003f);
    }

    /// <summary>
    /// Checks that the canvas is shown and points the same way the camera looks, by comparing their
    /// forward vectors.
    /// </summary>
    static void Faces(TankCanvasManager.TankCanvas canvas, Camera camera)
    {
        Assert.True(canvas.canvasObject.activeInHierarchy);
        Assert.True((canvas.canvasObject.transform.rotation * Vector3.forward - camera.transform.rotation * Vector3.forward).magnitude < 0.001f);
    }

    [Fact]
    public void TheEndScreenNamesTheTopScorerWhenOneTankIsLeft()
    {
        Host.Load(0, "tankInitialAmmo = 1", "shotSpeed = 1000", "shotDamage = 100", "shotDamageRadius = 1");
        Player[] players = Host.Match("alice", "bob");
        Vector3 target = players[1].tank.transform.position;
        players[0].Send("fire|" + target.x + "|0|" + target.z);
        Host.Until(() => UIManager.Instance.endGame.activeSelf);
        // One shot with damage 100 kills bob, so alice wins with 2 points.
        Assert.Equal("Ganhador:\nalice (2 Pontos)", UIManager.Instance.endGameWinner.text);
        Assert.False(UIManager.Instance.uiMainGame.activeSelf);
    }

    [Fact]
    public void AMatchWhereNoTankHasFuelOrAmmoEndsDrawnThoughATankLeftWithFuel()
    {
        // A starting fuel of 2 runs out within seconds. Carol leaves before that, so the draw must
        // come even though she left with fuel.
        Host.Load(0, "tankInitialFuel = 2");
        Player[] players = Host.Match("alice", "bob", "carol");
        TankManager left = players[2].tank;
        players[2].client.Close();
        Host.Until(() => left == null);
        Host.Until(() => UIManager.Instance.endGame.activeSelf);
        Assert.False(GameManager.Instance.gameRunning);
        Assert.StartsWith("Empate:\n", UIManager.Instance.endGameWinner.text);
    }

    [Fact]
    public void TestSpawnPutsTanksOnTheMapSpaceMovesThemAndFFiresOne()
    {
        // Loading with 3 spawns three test tanks without any players.
        Host.Load(3, "tankInitialAmmo = 1");
        TankManager[] tanks = Object.FindObjectsOfType<TankManager>();
        Assert.Equal(3, tanks.Length);
        // Every spawned tank lies between 5 and 115 on both x and z.
        Assert.All(tanks, tank => Assert.InRange(tank.transform.position.x, 5, 115));
        Assert.All(tanks, tank => Assert.InRange(tank.transform.position.z, 5, 115));
        Vector3[] before = tanks.Select(tank => tank.transform.position).ToArray();
        Program.Operate("key Space");
        Host.Play(1);
        Assert.All(tanks, tank => Assert.DoesNotContain(tank.transform.position, before));

        Program.Operate("key F");
        Host.Play(0.02f);
        // Three tanks with 1 ammo each, and F fires from only one of them.
        Assert.Equal(2, tanks.Sum(tank => tank.ammo));
        Host.Until(() => Object.FindObjectsOfType<TankFireProjectile>().Length == 1);
    }
}
