/*
 * Runs the match on the main thread. Socket code hands it client messages and disconnects through
 * thread-safe queues, and Update drains both each frame. StartGame spawns one tank per live client
 * slot at a random free start point, reports that point to the client, then places life bars and
 * crates and sets gameRunning. Incoming text is cut into ';'-ended commands. setname works at any
 * time; every other command goes to the sender's tank only while the game runs. Each frame also
 * checks for a tie or a win.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public TankManager tankPrefab;

    private static GameManager instance;

    [HideInInspector]
    public List<TankManager> tanks;


    // Socket threads queue each arrival and each leave, so none is lost before the next Update.
    private ConcurrentQueue<KeyValuePair<int, string>> messagesReceived = new ConcurrentQueue<KeyValuePair<int, string>>();
    private ConcurrentQueue<int> clientsDisconnected = new ConcurrentQueue<int>();
    [HideInInspector]
    public bool gameRunning;

    private int clientIndex;
    private int clientDisconnectedIndex;
    private string clientMsg;
    // Text after a client's last ';' waits for the rest of its command.
    private string[] unfinishedMsg = new string[ServerTCP.MAX_PLAYERS];

    public static GameManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        gameRunning = false;

        tanks = new List<TankManager>();
    }

    public void StartGame()
    {
        // Gives 25 points on each of the edges x=5 and x=115, with z from 5 to 53 in steps of 2,
        // for 50 start points in all.
        List<Vector3> positions = new List<Vector3>();
        for (int z = 0; z < 50; z += 2)
        {
            positions.Add(new Vector3(5, 0, 5 + z));
            positions.Add(new Vector3(115, 0, 5 + z));
        }

        // Scans every client slot; more than 50 live clients would empty the list and
        // Random.Range(0, 0) would index out of range.
        for (int i = 0; i < ServerTCP.MAX_PLAYERS; i++)
        {
            if (ServerTCP.clients[i].socket != null && !ServerTCP.clients[i].closing)
            {
                // Integer Random.Range excludes its upper bound, so the index falls in 0..Count-1;
                // removing the point afterwards keeps two tanks from sharing it.
                int chosenPosition = Random.Range(0, positions.Count);
                Vector3 chosenPos = positions[chosenPosition];
                TankManager t = Instantiate(tankPrefab, positions[chosenPosition], tankPrefab.transform.rotation);
                positions.RemoveAt(chosenPosition);
                t.tcpClient = ServerTCP.clients[i];
                // The slot index passed here is later used to address messages to this tank's
                // client.
                t.Init(ServerTCP.clients[i].name, ServerTCP.clients[i].ip, ServerTCP.clients[i].index);
                tanks.Add(t);
                // Example: a tank placed at (5, 0, 17) is sent "startedat|5|0|17|", with a
                // trailing '|' and no ';'.
                string startMessage = "startedat|";
                startMessage += chosenPos.x.ToString() + "|";
                startMessage += chosenPos.y.ToString() + "|";
                startMessage += chosenPos.z.ToString() + "|";
                Instance.MessageToClient(i, startMessage);
            }
        }

        // Life bars and crates are set up only after every tank exists, and gameRunning turns true
        // last, so game logic here and in Consumable stays idle until then.
        UILifeManager.Instance.PlaceLifeBars();

        ConsumableManager.Instance.Init();

        gameRunning = true;
    }

    public void MessageToClient(int index, string msg)
    {
        ServerTCP.SendMessageToClient(msg, index);
    }

    /// <summary>
    /// Only enqueues, so the caller never touches Unity objects; Update handles the text later.
    /// </summary>
    public void MessageFromClient(int index, string msg)
    {
        messagesReceived.Enqueue(new KeyValuePair<int, string>(index, msg));
    }

    public void ClientDisconnected(int index)
    {
        clientsDisconnected.Enqueue(index);
    }

    private void Update()
    {
        // The end check runs before this frame's commands are applied, so their effects are judged
        // on the next frame.
        if (gameRunning)
            EndGameCheck();
        KeyValuePair<int, string> received;
        while (messagesReceived.TryDequeue(out received))
        {
            clientIndex = received.Key;
            clientMsg = received.Value;
            // One packet may carry several commands ended by ';', or part of one, each with '|'
            // separated fields.
            string[] lines = (unfinishedMsg[clientIndex] + clientMsg).Split(';');
            // Example: with nothing pending, "move|1|0|2;sta" runs "move|1|0|2" and keeps "sta"; a
            // later "tus;" completes "status", and an empty remainder is kept.
            unfinishedMsg[clientIndex] = lines[lines.Length - 1];
            for (int i = 0; i < lines.Length - 1; i++)
            {
                if (lines[i] != "")
                {
                    string[] msg = lines[i].Split('|');
                    if (msg.Length >= 2 && msg[0] == "setname" && msg[1] != "")
                    {
                        string newName = msg[1];
                        // Names are cut to their first 16 characters; an empty name leaves the old
                        // one in place.
                        if (newName.Length > 16)
                            newName = newName.Substring(0, 16);
                        ServerTCP.clients[clientIndex].name = newName;
                    }
                    else if (gameRunning)
                    {
                        // The scene is searched for tanks on every command, so destroyed tanks are
                        // no longer found.
                        TankManager[] tankList = FindObjectsOfType<TankManager>();
                        for (int j = 0; j < tankList.Length; j++)
                        {
                            // Tanks are matched by ip, which holds the address and the port,
                            // so only this client's tank receives the command.
                            if (tankList[j].tank.ip == ServerTCP.clients[clientIndex].ip)
                            {
                                AnalizeMessage(lines[i], tankList[j]);
                            }
                        }
                    }
                }
            }
        }
        // Destroying the leaving client's tank means EndGameCheck treats it as having no life,
        // fuel or ammo.
        while (clientsDisconnected.TryDequeue(out clientDisconnectedIndex))
        {
            TankManager[] tankList = FindObjectsOfType<TankManager>();
            for (int j = 0; j < tankList.Length; j++)
            {
                if (tankList[j].tank.ip == ServerTCP.clients[clientDisconnectedIndex].ip)
                {
                    Destroy(tankList[j].gameObject);
                }
            }
        }
    }

    private void EndGameCheck()
    {
        // A tie is checked first: if no tank holds fuel or ammo, the game is tied even when
        // several tanks still have life.
        bool someoneHasFuelAmmo = false;
        for (int i = 0; i < tanks.Count; i++)
        {
            // Destroyed tanks are not removed from the list, so null entries are skipped here as
            // in the next loop.
            if (tanks[i] != null && (tanks[i].fuel > 0 || tanks[i].ammo > 0))
            {
                someoneHasFuelAmmo = true;
            }
        }
        if (!someoneHasFuelAmmo)
        {
            gameRunning = false;
            GameEndedTied();
            return;
        }

        int nTanksWithLife = 0;
        for (int i = 0; i < tanks.Count; i++)
        {
            if (tanks[i] != null)
            {
                if (tanks[i].life > 0)
                {
                    nTanksWithLife++;
                }
            }
        }
        // Fewer than two tanks with life ends the game as a win, including when none are left.
        if (nTanksWithLife <= 1)
        {
            GameEndedWithWin();
        }
    }

    private void GameEndedTied()
    {
        // Both endings clear gameRunning, so EndGameCheck stops and EndGame is requested once;
        // true means a tie.
        gameRunning = false;
        UIManager.Instance.EndGame(true);
    }

    private void GameEndedWithWin()
    {
        gameRunning = false;
        UIManager.Instance.EndGame(false);
    }

    private void AnalizeMessage(string message, TankManager whichTank)
    {
        // message structure
        //  0      1      2      3
        // move|<posX>|<posY>|<posZ>

        //  0      1      2      3
        // fire|<posX>|<posY>|<posZ>

        //   0
        // status

        string[] splitMessage = message.Split('|');

        // MOVE
        if (splitMessage.Length >= 4 && splitMessage[0] == "move")
        {
            // x and z are clamped to 0..120 while y passes through unchanged, so "move|-5|0|130"
            // becomes (0, 0, 120). If any field fails to parse, the command is dropped.
            float posX = 0, posY = 0, posZ = 0;
            bool sucessoX = float.TryParse(splitMessage[1], out posX);
            bool sucessoY = float.TryParse(splitMessage[2], out posY);
            bool sucessoZ = float.TryParse(splitMessage[3], out posZ);
            if (sucessoX && sucessoY && sucessoZ)
            {

                if (posX < 0)
                    posX = 0;
                if (posX > 120)
                    posX = 120;

                if (posZ < 0)
                    posZ = 0;
                if (posZ > 120)
                    posZ = 120;


                Vector3 movePos = new Vector3(posX, posY, posZ);

                whichTank.Move(movePos);
            }
        }
        // FIRE
        else if (splitMessage.Length >= 4 && splitMessage[0] == "fire")
        {
            // Uses the same parsing and clamping as move, so a target outside the arena lands on
            // its edge.
            float posX = 0, posY = 0, posZ = 0;
            bool sucessoX = float.TryParse(splitMessage[1], out posX);
            bool sucessoY = float.TryParse(splitMessage[2], out posY);
            bool sucessoZ = float.TryParse(splitMessage[3], out posZ);
            if (sucessoX && sucessoY && sucessoZ)
            {

                if (posX < 0)
                    posX = 0;
                if (posX > 120)
                    posX = 120;

                if (posZ < 0)
                    posZ = 0;
                if (posZ > 120)
                    posZ = 120;


                Vector3 firePos = new Vector3(posX, posY, posZ);

                whichTank.Fire(firePos);
            }
        }
        else if (splitMessage.Length == 1 && splitMessage[0] == "status")
        {
            // Reply form is "status|index|life|fuel|ammo|x|y|z", for example
            // "status|2|90|480|3|5|0|17".
            string statusMessage = "status|" + whichTank.tank.index.ToString() + "|" + whichTank.life.ToString() + "|" + whichTank.fuel.ToString() + "|" + whichTank.ammo.ToString();
            statusMessage += "|" + whichTank.gameObject.transform.position.x;
            statusMessage += "|" + whichTank.gameObject.transform.position.y;
            statusMessage += "|" + whichTank.gameObject.transform.position.z;
            MessageToClient(whichTank.tank.index, statusMessage);
        }
        else if (splitMessage.Length == 1 && splitMessage[0] == "stop")
        {
            // The command has effect only if the tank carries a NavMeshAgent.
            if (whichTank.gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>() != null)
            {
                whichTank.gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
            }
        }
        else if (splitMessage.Length == 1 && splitMessage[0] == "remedio")
        {
            // Sends a fixed text reply; nothing about the tank changes.
            MessageToClient(whichTank.tank.index, "Don't try to cheat!!!      (or do...)");
        }
        else if (splitMessage.Length == 1 && splitMessage[0] == "fire")
        {
            // A bare fire or move picks a random point with x and z in 0..120 and y of 0.
            whichTank.Fire(new UnityEngine.Vector3(Random.Range(0f, 120f), 0, Random.Range(0f, 120f)));
        }
        else if (splitMessage.Length == 1 && splitMessage[0] == "move")
        {
            whichTank.Move(new UnityEngine.Vector3(Random.Range(0f, 120f), 0, Random.Range(0f, 120f)));
        }
    }
}
