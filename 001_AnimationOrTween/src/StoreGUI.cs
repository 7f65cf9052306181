/*
 * Drives the store screen: coin packs bought through Google Play billing, and characters, power-up
 * ranks and single-use items bought with in-game money. Initialize reads saved flags and counts
 * from StatsManager, keyed by each panel's name label text, and sets labels and tween states. The
 * Buy methods charge through PurchasingManager, update the panels and save under the same keys.
 * Real-money buys run as coroutines that wait on four flags, which the billing event handlers set
 * and clear, so inventory queries, purchases and consumptions happen one at a time; each consumed
 * purchase credits its pack's coins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreGUI : GameManaged
{
    public UILabel totalMoneyStore;
    public UILabel totalMoneyMainMenu;

    [SerializeField]
    public StorePanel[] coinPanels;
    /// <summary>
    /// Coin packs from the last inventory query, sorted by ascending coin amount to fill coinPanels
    /// in order.
    /// </summary>
    List<CoinPack> coinPackSortedList;
    /// <summary>
    /// Maps product id to pack so a consumed purchase can be credited with that pack's coin count.
    /// </summary>
    Dictionary<string, CoinPack> coinPackDictionary;

    [SerializeField]
    public CharacterPanel[] characterPanels;
    [SerializeField]
    public TweenAlpha[] characterButtonHighlight;
    [SerializeField]
    public TweenAlpha[] characterPanelHighlight;

    [SerializeField]
    public PowerUpPanel[] powerUpPanels;

    [SerializeField]
    public SingleUsePanel[] singleUsePanels;
    /// <summary>
    /// Lets count updates find the panel that belongs to a single-use type.
    /// </summary>
    Dictionary<SingleUse.Type, SingleUsePanel> singleUseTypeToPanel;

    string[] productIDs = { "com.brinono.irt.bunchacoins", "com.brinono.irt.wholelottacoins", "com.brinono.irt.bigolbankroll", "com.brinono.irt.themegahaul" };
    string[] productCost = { "$0.99", "$1.99", "$4.99", "$12.99" };
    string[] productAmount = { "20,000", "50,000", "250,000", "1,000,000" };

    int[] characterPrices = { 100000, 100000, 100000 };

    /// <summary>
    /// Attachment given to the character at the same index when selected; characterPrices and
    /// characterPanels share that index.
    /// </summary>
    private Attachment.Type[] characterAttachments =
    {
        Attachment.Type.PREPARED,
        Attachment.Type.GREEDY,
        Attachment.Type.LUCKY
    };

    /// <summary>
    /// Coin price per single-use index, in the order of singleUsePanels and SingleUseIndexToType.
    /// </summary>
    private int[] singleUsePrices =
    {
        1000,
        300,
        3500
    };

    /// <summary>
    /// inProcess is set while billing setup or an inventory query and its consumptions are pending;
    /// isBuying while a purchase awaits its result; isConsuming while one consume call is
    /// outstanding; isConsumingMany while consumeMany runs. AndroidBuy waits on these flags so that
    /// billing calls run one at a time.
    /// </summary>
    private bool inProcess;
    private bool isBuying;
    private bool isConsuming;
    private bool isConsumingMany;

    void Start()
    {
        GameManager.StoreGUIObj = this;
        GameManager.ManagedObjects.Add("StoreGUI", this);
        isBuying = false;
        isConsuming = false;
        isConsumingMany = false;
        inProcess = false;
        coinPackSortedList = new List<CoinPack>();
        coinPackDictionary = new Dictionary<string, CoinPack>();

        singleUseTypeToPanel = new Dictionary<SingleUse.Type, SingleUsePanel>();
        // The panel order is fixed here, so singleUsePanels must be ordered LEAD, MONEY, TOOL_KIT
        // or counts land on the wrong panels.
        singleUseTypeToPanel.Add(SingleUse.Type.LEAD, singleUsePanels[0]);
        singleUseTypeToPanel.Add(SingleUse.Type.MONEY, singleUsePanels[1]);
        singleUseTypeToPanel.Add(SingleUse.Type.TOOL_KIT, singleUsePanels[2]);

        // Billing setup starts with inProcess set, so a purchase tapped early waits until the
        // first inventory query finishes.
        AndroidCreate();
    }

    void OnDestroy()
    {
        // The billing events are static, so handlers must be removed or they would keep calling
        // into this destroyed component.
        AndroidDestroy();
    }

    void PopulateCoinStore()
    {
        for(int i = 0; i < coinPanels.Length; i++)
        {
            // Stops when fewer packs came back than there are panels; the remaining panels keep
            // their old text.
            if (i >= coinPackSortedList.Count)
                break;

            coinPanels[i].name.text = Utils.CoinString(coinPackSortedList[i].gameCoins);
            coinPanels[i].cost.text = coinPackSortedList[i].priceString;
        }
    }

    public override void Initialize()
    {
        base.Initialize();

        // Saved as index plus one, so 0 means no character has been selected.
        int currChar = StatsManager.Instance.GetInt("SelectedCharacter");

        for (int i = 0; i < characterPanels.Length; i++)
        {
            characterPanels[i].cost.text = Utils.CoinString(characterPrices[i]);
            // The unlock flag is stored under the panel's name label text, the same key
            // BuyCharacter writes.
            int amt = StatsManager.Instance.GetInt(characterPanels[i].name.text);
            if(amt == 1)
                LoadCharacter(i);
        }

        if(currChar != 0)
            SelectCharacter(currChar - 1);


        // -----------------------------
        // Power Ups
        for(int i = 0; i < powerUpPanels.Length; i++)
        {
            // A flag of 1 means the power-up was bought; its rank is stored under the name plus
            // _rank and is applied to the power-up before the panel is redrawn.
            int upgraded = StatsManager.Instance.GetInt(powerUpPanels[i].name.text);
            if(upgraded == 1)
            {
                int upRank = StatsManager.Instance.GetInt(powerUpPanels[i].name.text + "_rank"); 
                switch(i)
                {
                    case 0:
                        GameManager.PowerUpManagerObj.PowerUps[PowerUp.Type.GUTS].SetRank(upRank);
                        LoadPowerUp(powerUpPanels[i], PowerUp.Type.GUTS);
                        break;
                    case 1:
                        GameManager.PowerUpManagerObj.PowerUps[PowerUp.Type.GOLDRUSH].SetRank(upRank);
                        LoadPowerUp(powerUpPanels[i], PowerUp.Type.GOLDRUSH);
                        break;
                    case 2:
                        GameManager.PowerUpManagerObj.PowerUps[PowerUp.Type.PLOW].SetRank(upRank);
                        LoadPowerUp(powerUpPanels[i], PowerUp.Type.PLOW);
                        break;
                    default:
                        break;

                }
            }
            else
            {
                // Power-ups not yet bought show only the price of their next rank.
                switch(i)
                {
                    case 0:
                        UpdatePowerUpPrice(powerUpPanels[0], PowerUp.Type.GUTS);
                        break;
                    case 1:
                        UpdatePowerUpPrice(powerUpPanels[1], PowerUp.Type.GOLDRUSH);
                        break;
                    case 2:
                        UpdatePowerUpPrice(powerUpPanels[2], PowerUp.Type.PLOW);
                        break;
                    default:
                        break;
                }
            }
        }

        // ---------------------------------
        // Single Use

        for (int i = 0; i < singleUsePanels.Length; i++)
        {
            singleUsePanels[i].cost.text = Utils.CoinString(singleUsePrices[i]);
            int bought = StatsManager.Instance.GetInt(singleUsePanels[i].name.text);
            // For single-use items the _rank key holds the item count, not a rank.
            if (bought == 1)
            {
                int count = StatsManager.Instance.GetInt(singleUsePanels[i].name.text + "_rank");
                switch (i)
                {
                    case 0:
                        LoadSingleUse(i, count);
                        break;
                    case 1:
                        LoadSingleUse(i, count);
                        break;
                    case 2:
                        LoadSingleUse(i, count);
                        break;
                    case 3:
                        LoadSingleUse(i, count);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // UpdateSingleUseCount also saves the flag as 1 and the current count, so later
                // Initialize calls take the branch that loads the stored count.
                UpdateSingleUseCount(SingleUseManager.SingleUseIndexToType[i]);
            }
        }

        UpdateTotalMoney();
    }

    public void UpdateTotalMoney()
    {
        int money = GameManager.GameStatsObj.Money;
        // Both labels get the same formatted balance.
        totalMoneyMainMenu.text = totalMoneyStore.text = Utils.CoinString(money);
    }

    void UpdatePowerUpRank(PowerUpPanel panel, int rank)
    {
        // rank is 1-based, so rank 3 triggers rankIndicators[2]; sending OnClick plays that
        // indicator's tween.
        panel.rankIndicators[rank - 1].SendMessage("OnClick");
    }

    void UpdatePowerUpPrice(PowerUpPanel panel, PowerUp.Type type)
    {
        var pup = GameManager.PowerUpManagerObj.PowerUps[type];

        // Price is for the next rank: at rank 2 the cost of rank 3 is shown, unless no rank can be
        // added, in which case MASTER is shown.
        int cost = PurchasingManager.GetPowerUpCost(pup.Rank + 1);

        if (pup.CanAddRank())
        {
            panel.cost.text = Utils.CoinString(cost);
        }
        else
        {
            panel.cost.text = "MASTER";
        }
    }

    public void UpdateSingleUseCount(SingleUse.Type type)
    {
        int count = SingleUseManager.SingleUseItems[type].Count;
        SingleUsePanel panel = singleUseTypeToPanel[type];
        panel.count.text = count.ToString("N0") + "x";

        string name = panel.name.text;
        // Saves the bought flag and current count under the panel name, so every count change
        // shown here is also stored.
        StatsManager.Instance.SaveInt(name, 1);
        StatsManager.Instance.SaveInt(name + "_rank", SingleUseManager.SingleUseItems[type].Count); 
    }

    void BuyCoins(int index)
    {
        // Only indexes 0 to 3, matching productIDs, start a billing purchase; others show an
        // error.
        if (index >= 0 && index < 4)
        {
            StartCoroutine(AndroidBuy(productIDs[index]));
        }
        else
        {
            GameManager.GUIManagerObj.Error("Sorry!", "That item is not available for purchase right now.", false);
        }
    }

    void BuyCharacter(int index)
    {
        // Panel, flag and sound change only when PurchasingManager.Purchase reports success.
        if (PurchasingManager.Purchase(characterPrices[index]))
        {
            CharacterPanel panel = characterPanels[index];
            panel.purchaseTrigger.SendMessage("OnClick");
            panel.cost.text = "UNLOCKED";

            // Saves the unlock flag under the same key Initialize reads.
            StatsManager.Instance.SaveInt(characterPanels[index].name.text, 1);
            PlayCharacterPurchase(index);
        }
    }

    void LoadCharacter(int index)
    {
        CharacterPanel panel = characterPanels[index];
        // Replays the unlock tween and label without charging, for characters already bought.
        panel.purchaseTrigger.SendMessage("OnClick");
        panel.cost.text = "UNLOCKED";
    }

    void SelectCharacter(int index)
    {
        // The same index picks both the truck and the attachment from characterAttachments.
        GameManager.TruckObj.SelectTruck(index);
        AttachmentManager.CurrAttachment = characterAttachments[index];

        StatsManager.Instance.SaveInt("SelectedCharacter", index + 1);
        PlayCharacterSelect(index);
    }

    void BuyPowerUp(PowerUpPanel panel, PowerUp.Type type)
    {
        if (PurchasingManager.PurchasePowerUp(type))
        {
            // Rank is read after the purchase, so it is the new rank; it lights its indicator and
            // moves the shown price on to the following rank.
            int rank = GameManager.PowerUpManagerObj.PowerUps[type].Rank;
            UpdatePowerUpRank(panel, rank);
            UpdatePowerUpPrice(panel, type);

            // Each type saves to the panel index it is bought from in BuyPowerUpGuts,
            // BuyPowerUpGoldrush and BuyPowerUpPlow.
            switch(type)
            {
                case PowerUp.Type.GUTS:
                    StatsManager.Instance.SaveInt(powerUpPanels[0].name.text, 1);
                    StatsManager.Instance.SaveInt(powerUpPanels[0].name.text + "_rank", rank);
                    SoundManager.PlaySFX(SoundManager.GUI_DJ.AUDIO_Buy_UpgradeGuts);
                    break;
                case PowerUp.Type.GOLDRUSH:
                    StatsManager.Instance.SaveInt(powerUpPanels[1].name.text, 1);
                    StatsManager.Instance.SaveInt(powerUpPanels[1].name.text + "_rank", rank);
                    SoundManager.PlaySFX(SoundManager.GUI_DJ.AUDIO_Buy_UpgradeSuperCoin);
                    break;
                case PowerUp.Type.PLOW:
                    StatsManager.Instance.SaveInt(powerUpPanels[2].name.text, 1);
                    StatsManager.Instance.SaveInt(powerUpPanels[2].name.text + "_rank", rank);
                    SoundManager.PlaySFX(SoundManager.GUI_DJ.AUDIO_Buy_UpgradePlow);
                    break;
                default:    break;
            }
        }
    }

    void LoadPowerUp(PowerUpPanel panel, PowerUp.Type type)
    {
        int rank = GameManager.PowerUpManagerObj.PowerUps[type].Rank;
        // Lights rank indicators from 1 up to the stored rank, then refreshes the price for the
        // next rank.
        for (int i = 0; i < rank; i++)
        {
            UpdatePowerUpRank(panel, i + 1);
        }
        UpdatePowerUpRank(panel, rank);
        UpdatePowerUpPrice(panel, type);
    }

    void SaveSettings()
    {
        StatsManager.Instance.SaveRightNow();
    }

    void BuySingleUse(int index)
    {
        SingleUse.Type type = SingleUseManager.SingleUseIndexToType[index];

        SingleUse item = SingleUseManager.SingleUseItems[type];
        // The cap is checked before charging, so a capped item costs nothing and only shows an
        // error.
        if (!item.CanPurchase())
        {
            GameManager.GUIManagerObj.Error("Geez!", "I'm cutting you off. Do you really need more than " + SingleUse.MAX_COUNT + " of those?", false);
            return;
        }

        if (PurchasingManager.Purchase(singleUsePrices[index]))
        {
            // Count rises only after the money is taken; UpdateSingleUseCount then shows and saves
            // it.
            item.Count += 1;

            UpdateSingleUseCount(type);

            switch(index)
            {
                case 0:
                    SoundManager.PlaySFX(SoundManager.GUI_DJ.AUDIO_Buy_OneTimeHeadStart);
                    break;
                case 1:
                    SoundManager.PlaySFX(SoundManager.GUI_DJ.AUDIO_Buy_OneTimeCoinMultiplier);
                    break;
                case 2:
                    SoundManager.PlaySFX(SoundManager.GUI_DJ.AUDIO_Buy_OneTimeExtraLife);
                    break;
                default:
                    break;
            }
        }
    }

    void LoadSingleUse(int index, int count)
    {
        SingleUse.Type type = SingleUseManager.SingleUseIndexToType[index];

        // Restores the saved count, then redraws and saves its label.
        SingleUseManager.SingleUseItems[type].Count = count;
        UpdateSingleUseCount(type);
    }

     void AndroidCreate()
    {
        inProcess = true;
        // Handlers are subscribed before init so no billing result event is missed.
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

        // The result either clears inProcess directly, when billing is not supported, or starts
        // the full inventory query whose handlers clear it.
        GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
    }

    void AndroidDestroy()
    {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    IEnumerator AndroidBuy(string itemid)
    {
        // Waits until no other billing step is running, so this buy starts from a settled state.
        while(isBuying || isConsuming || isConsumingMany || inProcess)
        {
            yield return null;
        }

        var tmp = new string[] { itemid };
        // Querying first fills the pack data for this item and lets queryInventorySucceededEvent
        // consume any owned purchase of it before buying again.
        inProcess = true;
        GoogleIAB.queryInventory(tmp);
        
        while(inProcess || isConsuming || isConsumingMany)
        {
            yield return null;
        }

        GoogleAnalyticsHelper.LogPage("&TryingToBuyAndroid");

        // isBuying is cleared by purchaseSucceededEvent or purchaseFailedEvent, whichever arrives.
        isBuying = true;
        GoogleIAB.purchaseProduct(itemid);
        while(isBuying)
        {
            yield return null;
        }

        // A second query finds the new purchase, and consuming it credits the coins.
        inProcess = true;
        GoogleIAB.queryInventory(tmp);
        while(inProcess || isConsuming || isConsumingMany)
        {
            yield return null;
        }
    }

    // IAP EVENTS

    void billingSupportedEvent()
    {
        // Loads prices and descriptions for every coin pack; inProcess stays set until that query
        // and its consumptions finish.
        GoogleIAB.queryInventory(productIDs);
    }

    void billingNotSupportedEvent(string error)
    {
        inProcess = false;
    }

    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // Both collections are rebuilt from the skus returned by this query.
        coinPackSortedList.Clear();
        coinPackDictionary.Clear();

        foreach (GoogleSkuInfo sku in skus)
        {
            CoinPack pkg = new CoinPack();
            pkg.productID = sku.productId;
            string[] separators = Utils.WhiteSpace();
            // Coin amount is the first whitespace-separated word of the description with commas
            // removed: a description starting 50,000 gives 50000. Splitting with a limit of 2
            // keeps the rest as one piece, and a first word that is not a number makes int.Parse
            // throw.
            string[] words = sku.description.Split(separators, 2, System.StringSplitOptions.RemoveEmptyEntries);
            pkg.gameCoins = int.Parse(words[0].Replace(",", string.Empty));
            pkg.priceString = sku.price;
            
            coinPackSortedList.Add(pkg);
            coinPackDictionary.Add(pkg.productID, pkg);
        }
        // Sorts by CoinPack.CompareTo, ascending coin amount, so panels run from the smallest pack
        // to the largest.
        coinPackSortedList.Sort();

        PopulateCoinStore();

        // Every owned purchase is consumed; with none, the query step ends here.
        if(purchases.Count > 0)
        {
            List<string> stringPurchases = new List<string>();
            foreach(var p in purchases)
            {
                stringPurchases.Add(p.productId);
            }

            StartCoroutine(consumeMany(stringPurchases));
            stringPurchases.Clear();
        }
        else
        {
            inProcess = false;
        }
    }

    IEnumerator consumeMany(List<string> stringPurchases)
    {
        // isConsumingMany keeps AndroidBuy waiting until the whole batch is done.
        isConsumingMany = true;
        foreach (var p in stringPurchases)
        {
            // Only one consume call is outstanding at a time; the consume events clear isConsuming
            // so the next one can start.
            while (isConsuming)
                yield return null;
            isConsuming = true;
            GoogleIAB.consumeProduct(p);
        }
        while (isConsuming)
            yield return null;
        isConsumingMany = false;
        // inProcess is cleared only after the last consumption, ending the query step the caller
        // started.
        inProcess = false;
    }

    void queryInventoryFailedEvent(string error)
    {
        // A failed query still ends the step, so waiting coroutines can continue.
        inProcess = false;
    }

	void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
	}

    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        // Success and failure both clear isBuying; coins are credited later, when the purchase is
        // consumed.
        isBuying = false;
    }

    void purchaseFailedEvent(string error)
    {
        GoogleAnalyticsHelper.LogPage("&BoughtFailedAndroid");
        isBuying = false;
    }

    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        GoogleAnalyticsHelper.LogPage("&BoughtSuccessAndroid");
        // Credits the coin count of the consumed product's pack, looked up in coinPackDictionary
        // from the latest query.
        PurchasingManager.PurchaseMoney(coinPackDictionary[purchase.productId].gameCoins);

        isConsuming = false;
    }

    void consumePurchaseFailedEvent(string error)
    {
        // A failed consume still clears isConsuming so the batch continues, without crediting
        // coins.
        isConsuming = false;
    }

    /// <summary>
    /// Parameterless wrappers, one per UI button, map each action to its pack, character, power-up
    /// or item index.
    /// </summary>
    void BuyCoins1()
    {
        BuyCoins(0);
    }

    void BuyCoins2()
    {
        BuyCoins(1);
    }

    void BuyCoins3()
    {
        BuyCoins(2);
    }

    void BuyCoins4()
    {
        BuyCoins(3);
    }

    void BuyCharacter1()
    {
        BuyCharacter(0);
    }

    void BuyCharacter2()
    {
        BuyCharacter(1);
    }

    void BuyCharacter3()
    {
        BuyCharacter(2);
    }

    void SelectCharacter1()
    {
        SelectCharacter(0);
    }

    void SelectCharacter2()
    {
        SelectCharacter(1);
    }

    void SelectCharacter3()
    {
        SelectCharacter(2);
    }

    void BuyPowerUpGuts()
    {
        BuyPowerUp(powerUpPanels[0], PowerUp.Type.GUTS);
    }

    void BuyPowerUpGoldrush()
    {
        BuyPowerUp(powerUpPanels[1], PowerUp.Type.GOLDRUSH);
    }

    void BuyPowerUpPlow()
    {
        BuyPowerUp(powerUpPanels[2], PowerUp.Type.PLOW);
    }

    void BuySingleUse1()
    {
        BuySingleUse(0);
    }

    void BuySingleUse2()
    {
        BuySingleUse(1);
    }

    void BuySingleUse3()
    {
        BuySingleUse(2);
    }

    void PlayCharacterSelect(int index)
    {
        // Indexes outside 0 to 2 play no voice line.
        switch(index)
        {
            case 0:
                SoundManager.PlayVOX(SoundManager.GUI_DJ.AUDIO_Select_Alex);
                break;
            case 1:
                SoundManager.PlayVOX(SoundManager.GUI_DJ.AUDIO_Select_Hugh);
                break;
            case 2:
                SoundManager.PlayVOX(SoundManager.GUI_DJ.AUDIO_Select_Lisa);
                break;
        }
    }

    void PlayCharacterPurchase(int index)
    {
        switch(index)
        {
            case 0:
                SoundManager.PlayVOX(SoundManager.GUI_DJ.AUDIO_Buy_Alex);
                break;
            case 1:
                SoundManager.PlayVOX(SoundManager.GUI_DJ.AUDIO_Buy_Hugh);
                break;
            case 2:
                SoundManager.PlayVOX(SoundManager.GUI_DJ.AUDIO_Buy_Lisa);
                break;
        }
    }

    #region Nested Classes

    /// <summary>
    /// The name label text also serves as the StatsManager key for the panel's saved state.
    /// </summary>
    [System.Serializable]
    public class StorePanel
    {
        public UILabel name;
        public UILabel cost;
    }

    [System.Serializable]
    public class CharacterPanel : StorePanel
    {
        /// <summary>
        /// Receives OnClick to show the unlocked state, both on purchase and when a saved unlock is
        /// loaded.
        /// </summary>
        public GameObject purchaseTrigger;
        public UILabel lastName;
    }

    [System.Serializable]
    public class PowerUpPanel : StorePanel
    {
        /// <summary>
        /// One indicator per rank, indexed by rank minus one.
        /// </summary>
        public GameObject[] rankIndicators;
    }

    [System.Serializable]
    public class SingleUsePanel : StorePanel
    {
        /// <summary>
        /// Shows the item count, formatted as N0 followed by x.
        /// </summary>
        public UILabel count;
    }

    class CoinPack : System.IComparable
    {
        public string productID;
        public int gameCoins;
        public string priceString;
    
        /// <summary>
        /// Orders by gameCoins ascending; null or a non-CoinPack counts as smaller than this pack.
        /// </summary>
        public int CompareTo(object obj) 
        {
            if (obj == null) 
                return 1;

            CoinPack pack = obj as CoinPack;
            if (pack != null)
            {
                return gameCoins.CompareTo(pack.gameCoins);
            }
            return 1;
        }
    }

    #endregion
}
