/*
 * Runs the server's screens. StartServer opens the TCP server on the typed port and shows the
 * waiting screen. There each Update lists live clients, enables Start once two are connected and
 * shows this host's IPv4 addresses and port. StartGame hands off to GameManager, records a score
 * entry for each tank and fills the ranking. UpdateScoresValues and EndGame copy scores from live
 * tanks, sort them highest first and show the ranking or the winner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Net;
using System;

public class UIManager : MonoBehaviour
{
    public GameObject uiInitialization;
    public GameObject uiWaitingPlayers;
    public GameObject uiMainGame;
    public GameObject showScoresPanel;
    public GameObject endGame;

    public Button startGameButton;
    public InputField portField;

    public Text playersFound;
    public Text currentScores;
    public Text showScoresButtonText;
    public Text serverIPText;
    public Text endGameWinner;

    public Text[] scoreText;

    /// <summary>
    /// True only between StartServer and StartGame, and gates the per-frame player listing.
    /// </summary>
    private bool lookingForPlayers;

    /// <summary>
    /// One entry for each tank at game start, matched to tanks by index. An entry keeps a tank's
    /// last score after the tank dies.
    /// </summary>
    List<PlayerScore> playerScores;

    bool showingScores = false;


    private static UIManager instance;
    public static UIManager Instance { get { return instance; } }

    private void Awake()
    {
        instance = this;
    }


    void Start()
    {
        lookingForPlayers = false;
        showingScores = false;

        uiInitialization.SetActive(true);
        uiWaitingPlayers.SetActive(false);
        uiMainGame.SetActive(false);

        endGame.SetActive(false);
    }

    public void StartServer()
    {
        // Convert.ToInt32 throws on text that is not a number, and the screens below then stay
        // unchanged.
        ServerTCP.SetupServer(Convert.ToInt32(portField.text));
        lookingForPlayers = true;

        uiInitialization.SetActive(false);
        uiWaitingPlayers.SetActive(true);

        uiMainGame.SetActive(false);
    }

    public void StartGame()
    {
        lookingForPlayers = false;

        uiInitialization.SetActive(false);
        uiWaitingPlayers.SetActive(false);
        uiMainGame.SetActive(true);

        // Runs before the score entries are built from GameManager.Instance.tanks.
        GameManager.Instance.StartGame();

        playerScores = new List<PlayerScore>();

        foreach(TankManager tank in GameManager.Instance.tanks)
        {
            playerScores.Add(new PlayerScore(tank.score, tank.tank.index, tank.tank.ip, tank.tank.name));
        }

        UpdateScoresValues();
    }

    void Update()
    {
        if(lookingForPlayers)
        {
            int foundPlayers = 0;

            string msg = "";

            for (int i = 0; i < ServerTCP.MAX_PLAYERS; i++)
            {
                // Slots whose client is closing still hold their socket, so closing is checked as
                // well.
                if (ServerTCP.clients[i].socket != null && !ServerTCP.clients[i].closing)
                {
                    msg = msg + "Player (" + ServerTCP.clients[i].name + ") connected!" + "\n";
                    foundPlayers += 1;
                }
            }

            playersFound.text = msg;

            // Example: with one client the button stays disabled, and a second connection enables
            // it.
            if (foundPlayers >= 2)
                startGameButton.interactable = true;
            else
                startGameButton.interactable = false;



            msg = "Server IP:" + "\n";
            // Get server ip addresses
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                // Only IPv4 addresses are listed, matching the server socket's InterNetwork
                // family.
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    msg = msg + "\t" + ip.ToString() + "\n";
                }
            }

            msg = msg + "Server Port:" + "\n" + "\t" + ServerTCP.serverPort;

            serverIPText.text = msg;
        }
    }

    public void UpdateScoresValues()
    {
        foreach (TankManager playerManager in GameManager.Instance.tanks)
        {
            // Dead or removed tanks are skipped, so their entries keep the score from the last
            // update.
            if (playerManager != null && playerManager.isAlive)
            {
                for (int i = 0; i < playerScores.Count; i++)
                {
                    if (playerScores[i].index == playerManager.tank.index)
                    {
                        playerScores[i].score = playerManager.score;
                        break;
                    }
                }
            }
        }

        // Sorting by highest score
        playerScores.Sort((x, y) => x.score.CompareTo(y.score));
        // Sort orders ascending, so reversing puts the highest score first. List.Sort is not
        // stable, so tied players may swap places.
        playerScores.Reverse();


        for (int i = 0; i < scoreText.Length; i++)
        {
            // All rows are cleared first so that rows beyond the player count show nothing.
            scoreText[i].text = "";
        }

        // Showing all players Scores ordered by score
        for (int i = 0; i < playerScores.Count; i++)
        {
            // Players beyond the available rows are not shown, so with 10 rows and 12 players the
            // last two are left out.
            if(i < scoreText.Length)
            {
                // The rank shown starts at 1.
                scoreText[i].text = (i + 1).ToString() + " - " + playerScores[i].name + "\n" + "\t" + "(" +  playerScores[i].score.ToString() + " Pontos)";
            }
        }
    }

    /// <summary>
    /// Toggles the scores panel, and showingScores records which state it is in.
    /// </summary>
    public void EnableDisableScores()
    {
        if(showingScores)
        {
            showScoresPanel.SetActive(false);
            showScoresButtonText.text = "Pontuação";
            showingScores = false;
        }
        else
        {
            showScoresPanel.SetActive(true);
            showScoresButtonText.text = "Pontuação";
            showingScores = true;
        }
    }

    /// <summary>
    /// Needs StartGame to have run so playerScores has entries. The top entry after sorting is named
    /// as the winner, or under a draw when isTied.
    /// </summary>
    public void EndGame(bool isTied)
    {
        endGame.SetActive(true);

        uiMainGame.SetActive(false);


        foreach (TankManager playerManager in GameManager.Instance.tanks)
        {
            if (playerManager != null && playerManager.isAlive)
            {
                for (int i = 0; i < playerScores.Count; i++)
                {
                    if (playerScores[i].index == playerManager.tank.index)
                    {
                        playerScores[i].score = playerManager.score;
                        break;
                    }
                }
            }
        }

        // Sorting by highest score
        playerScores.Sort((x, y) => x.score.CompareTo(y.score));
        playerScores.Reverse();

        // playerScores[0] holds the top score after the reverse. On a tie it is whichever tied
        // entry the sort left first.
        endGameWinner.text = (isTied ? "Empate:" : "Ganhador:") + "\n" + playerScores[0].name + " (" + playerScores[0].score.ToString() + " Pontos)";
    }

    /// <summary>
    /// A copy of one player's score kept apart from the tank, so it outlives the tank's
    /// destruction.
    /// </summary>
    class PlayerScore
    {
        public int score;
        public int index;
        public string ip;
        public string name;

        public PlayerScore(int score, int index, string ip, string name)
        {
            this.score = score;
            this.index = index;
            this.ip = ip;
            this.name = name;
        }
    }
}
