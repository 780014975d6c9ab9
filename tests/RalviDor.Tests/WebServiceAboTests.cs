using System;
using System.Linq;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // The customer's user list and the subscription check on the FENBETEC web service, run against the stand-in,
    // which refuses every licence question.
    public class WebServiceAboTests : IClassFixture<AboStandIn>
    {
        public WebServiceAboTests(AboStandIn standIn)
        {
            // The URL setting is process-wide and every test class builds its own AboStandIn, so
            // the URL last set may belong to another class's server or to an unreachable one.
            // Pointing it back at this fixture's server keeps these tests independent of run
            // order.
            standIn.PointAt(standIn.Url);
        }

        [Fact]
        public void CompleteUserListHoldsEveryUserOfTheCustomerNoneWithDeSync()
        {
            Contact[] users = ((IRMOUsers)new FENBETECUsers()).GetCompleteUserList(7, "geheim");

            // Users arrive in the order of the start data, and their numbers are the BENUTZERNR
            // values.
            Assert.Equal(new[] { "anna", "bert", "carl", "dora" }, users.Select(u => u.ShortName));
            Assert.Equal(new[] { 7, 8, 9, 10 }, users.Select(u => u.FENBETECUserNumber));
            Assert.All(users, u => Assert.Equal("10/001", u.FENBETECCustomerNumber));
            // Anna and carl have an EMAILDESYNC address, yet every user still ends with 0
            // subscriptions.
            Assert.All(users, u => Assert.Equal(0, u.Subscriptions));
        }

        [Fact]
        public void SubscriptionCheckEndsInTheRefusalAndDropsTheStoredActivations()
        {
            IRMOAboServices abo = new FENBETECAboServices();
            ValreRiaIni.TitleCheck = "";
            ValreRiaIni.SubscribedCentralProducts = (int)(CentralFENBETECStoreProducts.DNOffice | CentralFENBETECStoreProducts.DNDragon30);
            // With TitleCheck empty, a check counts as due.
            Assert.True(abo.GetCheckAboDate());

            Assert.Equal(CentralFENBETECStoreProducts.None, FENBETECAboServices.DNOfficeSubscriptionsCheck("7", "geheim"));
            // The refusal returns None and also clears the stored products.
            Assert.Equal(0, ValreRiaIni.SubscribedCentralProducts);
            // The refusal sets no new check date, so the check is still due.
            Assert.True(abo.GetCheckAboDate());

            var contact = new Contact();
            Assert.False(abo.CheckIfUserHasProduct(7, "geheim", DevicesRegistry.ProductIdDNOffice, "7", ref contact));
            Assert.False(abo.CheckIfUserHasProduct(7, "geheim", "DESYNC", "9", ref contact));
            Assert.Equal("", contact.ShortName);
            // A failed lookup leaves the contact with an empty short name and user number -1.
            Assert.Equal(-1, contact.FENBETECUserNumber);
            Assert.Equal(0, FENBETECAboServices.CountDragonSeats(7, "geheim"));
        }

        [Fact]
        public void NoCheckBeforeTheStoredDateAndAGraceWindowAfterIt()
        {
            IRMOAboServices abo = new FENBETECAboServices();
            ValreRiaIni.SubscribedCentralProducts = (int)CentralFENBETECStoreProducts.DNOffice;
            abo.SetNewCheckAboDate(DateTime.Today.AddDays(1));
            Assert.False(abo.GetCheckAboDate());
            // Before the stored date no check is made: the result is null and the stored products
            // stay as they were.
            Assert.Null(FENBETECAboServices.DNOfficeSubscriptionsCheck("7", "geheim"));
            Assert.Equal((int)CentralFENBETECStoreProducts.DNOffice, ValreRiaIni.SubscribedCentralProducts);

            // three to five days of grace, by the weekday of the stored date
            abo.SetNewCheckAboDate(DateTime.Today.AddDays(-1));
            // One day past the date is inside the grace window, so null comes back even though
            // GetCheckAboDate reports due.
            Assert.Null(FENBETECAboServices.MustCheckAboNow());
            Assert.True(abo.GetCheckAboDate());
            abo.SetNewCheckAboDate(DateTime.Today.AddDays(-6));
            // Six days is beyond the longest grace of five days.
            Assert.True(FENBETECAboServices.MustCheckAboNow());
        }

    }
}
