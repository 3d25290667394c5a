/*
 * Runs the coin shop. Awake collects one AddCoinBarManager per child of bars, and buildContent
 * writes the price tiers from GameSettings.pack into four multi-line text columns. open highlights
 * one bar, and buyClicked buys Products.list at that index through Purchaser. Purchaser events are
 * subscribed in whenBeforeActivated and removed in whenBeforeDeactivated and OnDestroy. A receipt
 * or a failure is stored on Wallet, app-pause checks are switched back on, and dmc.sleep is
 * called. The canvas stays hidden from Start until Purchaser reports that it is initialized.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class ShopController : MonoBehaviour
{
    public GameObject Canvas;
    public GameObject bars;
    public Button buttonBuy;
    public TMPro.TextMeshProUGUI coins;
    public TMPro.TextMeshProUGUI bonus;
    public TMPro.TextMeshProUGUI total;
    public TMPro.TextMeshProUGUI price;
    public DashboardMainController dmc;

    private List<AddCoinBarManager> barManagers;
    /// <summary>
    /// -1 means no bar is selected, and buyClicked does nothing in that state.
    /// </summary>
    private int selectedIndex = -1;

    private void Awake()
    {
        barManagers = new List<AddCoinBarManager>();

        for (int i = 0; i < bars.transform.childCount; i++)
        {
            barManagers.Add(bars.transform.GetChild(i).gameObject.GetComponent<AddCoinBarManager>());
        }
        // Reversed to match buildContent, which writes tiers from last to first, so that
        // barManagers[i] lines up with tier i of prices.
        barManagers.Reverse();
    }

    private void Start()
    {
        buildContent();
        Canvas.SetActive(false);
        Purchaser.instance.init();
    }

    /// <summary>
    /// Stores the failure reason where the receipt would go and hands control back to the
    /// dashboard.
    /// </summary>
    private void onReceiptFailedArrived(string reason)
    {
        Wallet.receiptFailed = reason;
        NetworkManager.dontCheckAppPause = false;
        dmc.sleep();
    }

   /// <summary>
   /// The shop becomes visible only after Purchaser reports it is ready.
   /// </summary>
   private void onPurchaserInitialized() {
        Canvas.SetActive(true);
    }

    private void onServer(string type)
    {

    }

    private void buildContent()
    {
        string sCoins = string.Empty;
        string sBonus = string.Empty;
        string sTotal = string.Empty;
        string sPrice = string.Empty;

        // Goes from the last tier to the first, one text line each. With three tiers the lines
        // come out as tiers 2, 1 and 0, top to bottom.
        for (int i = GameSettings.pack["prices"].Count - 1; i >= 0; i--)
        {
            // "#,##0" adds group separators, so 12500 shows as 12,500 in an English culture.
            sCoins += "<sprite=3>" + GameSettings.pack["prices"][i]["coins"].n.ToString("#,##0") + "\n";

            float bonusValue = GameSettings.pack["prices"][i]["bonus"].n;
            // A zero bonus shows as a dash instead of "0%".
            if (bonusValue == 0)
            {
                sBonus += "-" + "\n";
            }
            else
            {
                sBonus += bonusValue.ToString() + "%" + "\n";
            }


            sTotal += GameSettings.pack["prices"][i]["total"].n.ToString("#,##0") + "\n";
            // "0.00" always shows two decimals, so 4.5 becomes 4.50.
            sPrice += "<sprite=5>" + GameSettings.pack["prices"][i]["price"].n.ToString("0.00") + "\n";
        }

        coins.text = sCoins;
        bonus.text = sBonus;
        total.text = sTotal;
        price.text = sPrice;
    }

    public void open(int index)
    {
        // Picking the bar that is already selected returns early, so its show is not replayed.
        if(index == selectedIndex) 
            return;
        
        selectedIndex = index;

        for (int i = 0; i < barManagers.Count; i++)
        {
            if (index == i)
            {
                barManagers[i].show();
            }
            else
            {
                barManagers[i].hide();
            }
        }
    }

    public void buyClicked()
    {
        // A purchase needs both a network connection and a selected bar.
        if (NetworkManager.isConnected && selectedIndex != -1)
        {
            // Stays true until a receipt, a failure or OnDestroy turns it back to false.
            NetworkManager.dontCheckAppPause = true;
            transform.Find("Overlay").gameObject.SetActive(true);
            // selectedIndex indexes Products.list directly, so the product order must match the
            // bar order.
            string id = Products.list[selectedIndex];
            Purchaser.instance.BuyProductID(id);
        }
    }

    public void whenBeforeActivated()
    {
        global::SA.Analytics.Google.Manager.Client.SendScreenHit("ShoppingScene");
        // Each activation adds handlers and each deactivation removes them. Removing through a new
        // delegate works because delegates compare by target and method.
        Purchaser.onInitialized += new Purchaser.onInitializedEvent(onPurchaserInitialized);
        Purchaser.onReceiptArrived += new Purchaser.onReceiptArrivedEvent(onReceiptArrived);
        Purchaser.onReceiptFailedArrived += new Purchaser.onReceiptFailedArrivedEvent(onReceiptFailedArrived);
        Purchaser.instance.InitializePurchasing();
        // Selects the third bar by default. If it is already selected, open returns without doing
        // anything.
        open(2);
    }
    public void whenActivated()
    {   }

    public void whenBeforeDeactivated()
    {
        Purchaser.onInitialized -= new Purchaser.onInitializedEvent(onPurchaserInitialized);
        Purchaser.onReceiptArrived -= new Purchaser.onReceiptArrivedEvent(onReceiptArrived);
        Purchaser.onReceiptFailedArrived -= new Purchaser.onReceiptFailedArrivedEvent(onReceiptFailedArrived);
    }
    public void whenDeactivated()
    {   
    }

    private void onReceiptArrived(string receipt)
    {
        // Stores the receipt on Wallet and hands control back through dmc.sleep.
        Wallet.receipt = receipt;
        NetworkManager.dontCheckAppPause = false;
        dmc.sleep();
    }

    private void OnDestroy()
    {
        // Resets the pause flag and removes the handlers in case the shop is destroyed without
        // being deactivated.
        NetworkManager.dontCheckAppPause = false;
        barManagers.Clear();
        Purchaser.onInitialized -= new Purchaser.onInitializedEvent(onPurchaserInitialized);
        Purchaser.onReceiptArrived -= new Purchaser.onReceiptArrivedEvent(onReceiptArrived);
        Purchaser.onReceiptFailedArrived -= new Purchaser.onReceiptFailedArrivedEvent(onReceiptFailedArrived);
    }
}
