/*
 * Checks the store's country picker through the test host. Each 432-unit drag moves one ball,
 * after which the scroll rect settles centred with zero velocity, and the centred ball sets the
 * country code, buy sprite and price. The buy button plays an owned ball, opens a confirmation to
 * spend a key, or starts a key purchase through Purchaser when no key is saved.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class PickerTests
{
    [Fact]
    public void DraggingByOneBallBrowsesCountriesAndWrapsAtTheEnds()
    {
        var host = Play.StartInStore();
        var picker = host.Get<CustomScrollRect>("Picker");
        // After two seconds the picker has snapped to the centre, position about 0.5, and stopped.
        host.Run("drag -432");
        host.Run("wait 2");
        Assert.InRange(picker.horizontalNormalizedPosition, 0.49f, 0.51f);
        Assert.Equal(Vector2.zero, picker.velocity);
        Assert.Equal("ALB", host.Get<TMP_Text>("CountryCode").text);
        Assert.Equal("Albania", host.Get<Image>("PickerBall2").sprite.name);
        Assert.Equal("Lock", host.Get<Image>("Buy").sprite.name);
        Assert.True(host.Find("Price").activeSelf);
        // The five visible balls grow towards the centre one and shrink away from it.
        var sizes = Enumerable.Range(0, 5).Select(i => host.Find("PickerBall" + i).transform.localScale.x).ToArray();
        Assert.True(sizes[0] < sizes[1] && sizes[1] < sizes[2] && sizes[2] > sizes[3] && sizes[3] > sizes[4]);

        // With nothing saved, AFG counts as owned: Unlock sprite and no price.
        host.Run("drag 432");
        host.Run("wait 2");
        Assert.Equal("AFG", host.Get<TMP_Text>("CountryCode").text);
        Assert.Equal("Unlock", host.Get<Image>("Buy").sprite.name);
        Assert.False(host.Find("Price").activeSelf);
        // Dragging past the first country wraps to the last, ZWE, and back again.
        host.Run("drag 432");
        host.Run("wait 2");
        Assert.Equal("ZWE", host.Get<TMP_Text>("CountryCode").text);
        host.Run("drag -432");
        host.Run("wait 2");
        Assert.Equal("AFG", host.Get<TMP_Text>("CountryCode").text);
    }

    [Fact]
    public void ADragOverSeveralBallsCarriesOnAcrossWindowShifts()
    {
        var host = Play.StartInStore();
        // -1296 is three balls' width, AFG to ALB to Algeria to AND, so the drag must carry on as
        // the window shifts.
        host.Run("drag -1296");
        host.Run("wait 2");
        Assert.Equal("AND", host.Get<TMP_Text>("CountryCode").text);
        Assert.InRange(host.Get<CustomScrollRect>("Picker").horizontalNormalizedPosition, 0.49f, 0.51f);
    }

    [Fact]
    public void ChoosingPlaysAnOwnedBallAndAsksToSpendAKeyOnALockedOne()
    {
        // b1 saved as 1 makes Albania owned, so choosing plays it at once and saves 211 under b.
        var host = Play.StartInStore(("b1", 1), ("k", 1));
        host.Run("drag -432");
        host.Run("wait 2");
        host.Run("click buy");
        Assert.Equal("Albania", host.Get<SpriteRenderer>("Ball").sprite.name);
        Assert.Equal(211, PlayerPrefs.GetInt("b"));

        host.Run("drag -432");
        host.Run("wait 2");
        host.Run("click buy");
        // Algeria is locked and a key is saved, so the confirmation opens with Accept disabled
        // until its 0.4-second fade ends.
        Assert.True(host.Find("Confirmation").activeSelf);
        Assert.Equal("Algeria", host.Get<Image>("PurchaseBall").sprite.name);
        Assert.False(host.Get<Button>("Accept").enabled);
        host.Run("wait 0.4");
        Assert.Equal(1, host.Get<CanvasGroup>("Confirmation").alpha);
        Assert.True(host.Get<Button>("Accept").enabled);
    }

    [Fact]
    public void ChoosingIsIgnoredOffCentreAndBuysAKeyWhenNoneIsLeft()
    {
        var host = Play.StartInStore();
        host.Run("drag -432");
        host.Run("wait 2");
        // Off centre the click does nothing and logs nothing; once settled, with no key saved, it
        // starts a purchase that fails.
        host.Get<CustomScrollRect>("Picker").horizontalNormalizedPosition = 0.75f;
        Assert.Equal("", Play.Log(() => host.Run("click buy")));
        host.Run("wait 5");
        Assert.Contains("OnPurchaseFailed", Play.Log(() => host.Run("click buy")));
        Assert.False(host.Find("Confirmation").activeSelf);
    }

    [Fact]
    public void AcceptSpendsAKeyToOwnAndPlayTheBallWhileCancelSpendsNothing()
    {
        var host = Play.StartInStore(("k", 2));
        host.Run("drag -432");
        host.Run("wait 2");
        host.Run("click buy");
        host.Run("wait 0.4");
        // Accepting spends one of the two keys, owns and plays Albania, and closes the
        // confirmation 0.4 seconds later.
        host.Run("click accept");
        Assert.Equal("1x", host.Get<TMP_Text>("Keys").text);
        Assert.Equal(1, PlayerPrefs.GetInt("b1"));
        Assert.Equal(211, PlayerPrefs.GetInt("b"));
        Assert.Equal("Albania", host.Get<SpriteRenderer>("Ball").sprite.name);
        Assert.Equal("Unlock", host.Get<Image>("Buy").sprite.name);
        host.Run("wait 0.4");
        Assert.False(host.Find("Confirmation").activeSelf);

        host.Run("drag -432");
        host.Run("wait 2");
        host.Run("click buy");
        host.Run("wait 0.4");
        // Cancel must leave k, b2 and the played ball untouched.
        host.Run("click cancel");
        host.Run("wait 0.4");
        Assert.False(host.Find("Confirmation").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("k"));
        Assert.Equal(0, PlayerPrefs.GetInt("b2"));
        Assert.Equal("Albania", host.Get<SpriteRenderer>("Ball").sprite.name);
    }

    [Fact]
    public void AKeyIsGivenOnlyForAPaidPurchaseOfTheKeyProduct()
    {
        var host = Play.StartInStore();
        var purchaser = host.Get<Purchaser>("Managers");
        // Until pays is set the purchase fails and no key is given.
        Assert.Contains("OnPurchaseFailed", Play.Log(purchaser.BuyConsumable));
        Assert.Equal("0x", host.Get<TMP_Text>("Keys").text);

        UnityPurchasing.pays = true;
        purchaser.BuyConsumable();
        Assert.Equal("1x", host.Get<TMP_Text>("Keys").text);
        // A product id other than the key's grants nothing, so k stays at 1.
        purchaser.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = new Product { definition = new ProductDefinition { id = "other" } } });
        Assert.Equal(1, PlayerPrefs.GetInt("k"));

        // Build skips the first frame, so this purchaser was never initialized and buying only
        // logs that.
        purchaser = Play.Build().Find("Managers").GetComponent<Purchaser>();
        Assert.Contains("Not initialized", Play.Log(purchaser.BuyConsumable));
        Assert.Equal(0, PlayerPrefs.GetInt("k"));
    }
}
