/*
 * Covers the settings file, the server's start, the lobby and the match's start. Two tests run the
 * program as a child process through Operator and read its printed screens by saying "show". The
 * others use Host's scene in this process.
 */
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Settings, the server's start, the lobby and the match's start.
/// </summary>
public class StartTests
{
    [Fact]
    public void SettingsAreWrittenWhenMissingAndReadWhenThere()
    {
        // With the file gone, loading the scene writes it out with every setting.
        File.Delete(Host.settings);
        Scene.Load(0);
        string written = File.ReadAllText(Host.settings);
        Assert.Contains("tankInitialLife = ", written);
        Assert.Contains("mineCrateValue = ", written);

        // Lines without spaces around "=", such as "tankSpeed=9", are read too.
        Host.Load(0, "tankInitialAmmo = 7", "tankSpeed=9");
        Player[] players = Host.Match("alice", "bob");
        players[0].Send("status");
        Assert.Equal("7", players[0].Wait("status|").Split('|')[4]);
        Assert.Equal(9, players[0].tank.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);
    }

    [Fact]
    public void ServerStartsFromPortFieldAndTextThatIsNotANumberKeepsTheFirstScreen()
    {
        using Operator host = new Operator();
        host.Say("type portField abc");
        host.Say("click StartServer");
        host.Shows("StartServerText: Start server");
        // Text that is not a number raises a FormatException that is printed, and the server port
        // screen never appears.
        Assert.True(host.Has("FormatException"));
        Assert.False(host.Has("Server Port"));

        int port = Operator.FreePort();
        host.Say("type portField " + port);
        host.Say("click StartServer");
        host.Shows("Server Port:\n\t" + port);
        new Player("alice", port);
    }

    [Fact]
    public void LobbyListsPlayersByNameAndStartsOnlyFromTheSecond()
    {
        using Operator host = new Operator();
        int port = Operator.FreePort();
        host.Say("type portField " + port);
        host.Say("click StartServer");
        host.Shows("Server Port");
        // A connection that closes without sending a name must not show up in the lobby.
        new System.Net.Sockets.TcpClient("127.0.0.1", port).Close();
        Player alice = new Player("alice", port);
        host.Shows("Player (alice) connected!");
        Player leaving = new Player("carol", port);
        host.Shows("Player (alice) connected!\nPlayer (carol) connected!");
        leaving.client.Close();
        // Once carol leaves, the list goes back to alice alone.
        host.Shows("PlayersFound: Player (alice) connected!\n\n");
        host.Say("click StartGame");
        Thread.Sleep(500);
        // Starting with one player sends no start.
        Assert.False(alice.Has("startedat"));

        Player bob = new Player("bob", port);
        host.Shows("Player (alice) connected!\nPlayer (bob) connected!");
        host.Say("click StartGame");
        alice.Wait("startedat|");
        bob.Wait("startedat|");
        host.Shows("Name: bob");
    }

    [Fact]
    public void MatchGivesEachClientOneTankAtTheStartItIsSent()
    {
        Host.Load();
        Player[] players = Host.Join("alice", "bob");
        UIManager.Instance.StartGame();
        foreach (Player player in players)
        {
            // The start message is startedat|x|y|z, which must equal where that player's tank
            // stands.
            string[] start = player.Wait("startedat|").Split('|');
            Assert.Equal(new Vector3(float.Parse(start[1]), float.Parse(start[2]), float.Parse(start[3])), player.tank.transform.position);
        }
        Assert.NotEqual(players[0].tank.transform.position, players[1].tank.transform.position);
        Assert.Equal(2, Object.FindObjectsOfType<UILife>().Length);
        // Each player gets one life bar, and nine crates are placed.
        Assert.Equal(9, Object.FindObjectsOfType<Consumable>().Length);
        Assert.True(UIManager.Instance.uiMainGame.activeSelf);
    }
}
