/*
 * Each frame, scans the queued messages of the TcpClient on the same object for a found match, a
 * kick or a full disconnect, then empties the queue.
 */
using System;
using UnityEngine;

public class MatchmakingMessageProcessor : MonoBehaviour
{
    public LoginEventManager gameEventManager;

    char[] separator = { ';' };

    TcpClient client;

    void Start()
    {
        client = GetComponent<TcpClient>();
    }

    void Update()
    {
        foreach (string message in client.messageToProcess)
        {
            if (message.StartsWith("CS"))
            {
                // 'CS' carries 'port;code' and is skipped with fewer than two fields. The break
                // leaves the loop, so the Clear below also drops any later messages in the batch.
                string[] parameters = message.Substring(2).Split(separator);

                if(parameters.Length < 2)
                {
                    continue;
                }

                string serverPort = parameters[0];
                string battleConnectionCode = parameters[1];

                int port = int.Parse(serverPort);
                int id = int.Parse(battleConnectionCode);

                string ip = Configuration.GameServerHost;

                gameEventManager.onMatchFound(ip, id);
                break;
            }
            else if (message.StartsWith("CF"))
            {
                gameEventManager.onMatchmakingKicked();
            }
            else if (message.StartsWith("zz"))
            {
                gameEventManager.manageDisconnectedFromAllServices();
            }
        }
        client.messageToProcess.Clear();
    }
}
