/*
 * Provides a panel that asks the host whether to let a client connect. InitPanel shows the
 * client's address and stores the connection, pcid and both callbacks. Approuved or Rejected
 * invokes the matching callback when it is set, then destroys the panel, so each panel answers
 * once.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UIConnectionApprouvePanel : MonoBehaviour
{
    public Text text;
    private NetworkConnection conn;
    private MgNetworkManager.SendConnection approve;
    private MgNetworkManager.SendConnection reject;
    private short pcid;

    public UIConnectionApprouvePanel()
    {
    }

    public void InitPanel(NetworkConnection conn, short pcid, MgNetworkManager.SendConnection approve, MgNetworkManager.SendConnection reject)
    {
        this.text.text = "<b>Client with ip " + conn.address + "</b>\n is asking you for permission to connect";
        this.conn = conn;
        this.approve = approve;
        this.reject = reject;
        this.pcid = pcid;
    }

    public void Approuved()
    {
        if (this.approve != null)
            this.approve(this.conn, this.pcid);
        Object.Destroy(this.gameObject);
    }

    public void Rejected()
    {
        if (this.reject != null)
            this.reject(this.conn, this.pcid);
        Object.Destroy(this.gameObject);
    }
}
