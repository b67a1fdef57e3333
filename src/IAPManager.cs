using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Billing;

/// <summary>
/// Sells the coin packs. Coins are added only when the billing service answers that the pack was
/// paid.
/// </summary>
public class IAPManager : MonoBehaviour
{
    public enum ECoinPurchasing
    {
        Coins150,
        Coins300,
        Coins600,
        Coins1200
    }

    // Product id and coins of each pack, in ECoinPurchasing order.
    private readonly string[] productIds = new string[] { "coins150", "coins300", "coins600", "coins1200" };
    private readonly int[] coinAmounts = new int[] { 150, 300, 600, 1200 };

    public void BuyConsumable(ECoinPurchasing pack)
    {
        int coins = coinAmounts[(int)pack];
        BillingService.Purchase(productIds[(int)pack], (productId, paid) =>
        {
            if (paid)
            {
                Singleton<GlobalManager>.Instance.AddCoins((ObscuredInt)coins);
                MainMenuManager.instance.UpdateCurrentCoins();
            }
        });
    }
}
