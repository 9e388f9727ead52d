/*
 * Exchanges match state with the opponent over Photon RPCs on behalf of OnlineGameController. It
 * handles readiness, the timer and knockout values, and the final result, sending floats as
 * invariant-culture strings. In bot mode, readiness is set locally for both sides and the state
 * and finish sends return without any network call. Incoming calls arrive at the ReceiveEnemy
 * methods, which write the enemy fields of the controller. An opponent disconnect ends the game as
 * void, while a local connection failure stops play and shows the disconnected panel.
 */
using UnityEngine;
using System.Globalization;

public class PhotonGameManager : MonoBehaviour 
{
    public OnlineGameController onlineGameController;
    /// <summary>
    /// Static and set by Initialize, so the send methods need Initialize to have run first.
    /// </summary>
    public static PhotonView photonView;

    public void Initialize()
    {
        photonView = GetComponent<PhotonView>();
        SendImReady();
    }

    public void SendImReady()
    {
        if (OnlineGameController.enemyIsBot)
        {
            Debug.Log("Sending Im Ready Bot Mode");
            this.onlineGameController.isReady_Me = true;
            this.onlineGameController.isReady_Enemy = true;
            return;
        }

        Debug.Log("Sending Im Ready");
        // Sent to every other player in the room. The string argument is received as userName but
        // is not read.
        photonView.RPC("ReceiveEnemyIsReady", PhotonTargets.Others, "Ready");

        // Repeats every 0.25 seconds until CancelSendImReady is called. The local ready flag is
        // set after the first send is queued.
        Invoke("SendImReady", 0.25f);
        this.onlineGameController.isReady_Me = true;
    }

    public void CancelSendImReady()
    {
        CancelInvoke("SendImReady");
    }

    public void SendMyCurrentState()
    {
        if (OnlineGameController.enemyIsBot)
        {
            return;
        }

        string[] data = new string[2];
        // The invariant culture fixes the decimal point, so float.Parse on the receiving side
        // reads 12.5 the same way whatever the device locale. Index 0 carries the timer and index
        // 1 the knockout value.
        data[0] = this.onlineGameController.timerValue_Me.ToString(CultureInfo.InvariantCulture);
        data[1] = this.onlineGameController.knockOutValue_Me.ToString(CultureInfo.InvariantCulture);

        photonView.RPC("ReceiveEnemyCurrentState", PhotonTargets.Others, data);
    }

    public void SendImFinish()
    {
        if (OnlineGameController.enemyIsBot)
        {
            return;
        }

        Debug.Log("Sending Im Finished!");

        string[] data = new string[2];
        data[0] = this.onlineGameController.timerValue_Me.ToString(CultureInfo.InvariantCulture);
        data[1] = this.onlineGameController.knockOutValue_Me.ToString(CultureInfo.InvariantCulture);

        photonView.RPC("ReceiveEnemyFinished", PhotonTargets.Others, data);

    }

    [PunRPC]
    void ReceiveEnemyIsReady(string userName)
    {
        Debug.Log("Received Enemy is ready");
        this.onlineGameController.isReady_Enemy = true;
    }

    [PunRPC]
    void ReceiveEnemyCurrentState(string[] data)
    {
        // Reads the fields in the sender's order: data[0] is the timer and data[1] is the knockout
        // value.
        this.onlineGameController.timerValue_Enemy = float.Parse(data[0], CultureInfo.InvariantCulture);
        this.onlineGameController.knockOutValue_Enemy = float.Parse(data[1], CultureInfo.InvariantCulture);
    }

    [PunRPC]
    void ReceiveEnemyFinished(string[] data)
    {
        Debug.Log("Received data from enemy was FINISHED...");
        this.onlineGameController.timerValue_Enemy = float.Parse(data[0], CultureInfo.InvariantCulture);
        this.onlineGameController.knockOutValue_Enemy = float.Parse(data[1], CultureInfo.InvariantCulture);
        // The enemy is marked finished before the delayed finish is requested, so the controller
        // sees the final values.
        this.onlineGameController.isFinished_Enemy = true;
        onlineGameController.FinishGameWithDelay();
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        Debug.LogWarning("OnPhotonPlayerDisconnected: " + player);
        // The enemy is treated as not finished and the game is flagged void before the delayed
        // finish runs.
        this.onlineGameController.isFinished_Enemy = false;
        OnlineGameController.gameIsNullForDisconnection = true;
        onlineGameController.FinishGameWithDelay();
    }

    void OnConnectionFail(DisconnectCause cause)
    {
        this.onlineGameController.isFinished_Enemy = false;
        this.onlineGameController.isFinished_Me = false;
        // Play is halted locally, and the match does not go through FinishGameWithDelay.
        SlapController.CAN_PLAY = false;
        this.onlineGameController.panelImDisconnected.SetActive(true);
        Debug.LogWarning("OnConnectionFail");
    }
}
