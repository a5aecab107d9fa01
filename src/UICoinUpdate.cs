/*
 * Keeps a Text showing the coin balance. It subscribes to coin changes and game start while
 * enabled and unsubscribes when disabled. Each update writes the current coin count. After the
 * first update, it also pulses the text's colour and scale with a ping-pong tween, which is
 * skipped while a tween is already running. With clearOnEnable set, enabling refreshes the text
 * immediately without a pulse.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICoinUpdate : MonoBehaviour
{
    public Text coinValue;
    public bool clearOnEnable;
    public Color color = Color.red;
    public float animationTime = 0.5f;
    public float animationScale = 1.5f;
    /// <summary>
    /// Set so that the first update after a reset shows the value without animating.
    /// </summary>
    private bool isFirstCoinAnimation = true;

    public UICoinUpdate()
    {
    }

    private void Awake()
    {
        this.isFirstCoinAnimation = true;
    }

    private void OnEnable()
    {
        MGPaymentSystem.OnCoinChange += new MGPaymentSystem.CoinChange(this.CoinUpdate);
        GameController.OnGameStarted += new GameController.GameStarted(this.CoinUpdate);
        if (!this.clearOnEnable)
            return;
        this.isFirstCoinAnimation = true;
        this.CoinUpdate();
    }

    private void OnDisable()
    {
        // A new delegate built from the same instance method compares equal, so this removes the
        // earlier subscription.
        MGPaymentSystem.OnCoinChange -= new MGPaymentSystem.CoinChange(this.CoinUpdate);
        GameController.OnGameStarted -= new GameController.GameStarted(this.CoinUpdate);
    }

    private void CoinUpdate()
    {
        if (this.coinValue != null)
        {
            if (this.isFirstCoinAnimation)
                this.isFirstCoinAnimation = false;
            else if (!LeanTween.isTweening(this.coinValue.gameObject))
            {
                // The ping-pong runs twice, so the colour goes out and back over animationTime
                // each way.
                LeanTween.textColor(this.coinValue.GetComponent<RectTransform>(), this.color, this.animationTime).setLoopPingPong().setRepeat(2);
                LeanTween.scale(this.coinValue.gameObject, new Vector3(this.animationScale, this.animationScale, this.animationScale), this.animationTime).setLoopPingPong().setRepeat(2);
            }
            this.coinValue.text = MGPaymentSystem.getInstance().getCoins().ToString();
        }
    }
}
