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
            standIn.PointAt(standIn.Url);
        }

        [Fact]
        public void CompleteUserListHoldsEveryUserOfTheCustomerWithTheDeSyncUsersMarked()
        {
            Contact[] users = ((IRMOUsers)new FENBETECUsers()).GetCompleteUserList(7, "geheim");

            Assert.Equal(new[] { "anna", "bert", "carl", "dora" }, users.Select(u => u.ShortName));
            Assert.Equal(new[] { 7, 8, 9, 10 }, users.Select(u => u.FENBETECUserNumber));
            Assert.All(users, u => Assert.Equal("10/001", u.FENBETECCustomerNumber));
            Assert.Equal(new[] { "anna", "carl", "dora" }, users.Where(u => u.Subscriptions == 2).Select(u => u.ShortName));
        }

        [Fact]
        public void SubscriptionCheckEndsInTheRefusalAndDropsTheStoredActivations()
        {
            IRMOAboServices abo = new FENBETECAboServices();
            ValreRiaIni.TitleCheck = "";
            ValreRiaIni.SubscribedCentralProducts = (int)(CentralFENBETECStoreProducts.DNOffice | CentralFENBETECStoreProducts.DNDragon30);
            Assert.True(abo.GetCheckAboDate());

            Assert.Equal(CentralFENBETECStoreProducts.None, FENBETECAboServices.DNOfficeSubscriptionsCheck("7", "geheim"));
            Assert.Equal(0, ValreRiaIni.SubscribedCentralProducts);
            Assert.True(abo.GetCheckAboDate());

            var contact = new Contact();
            Assert.False(abo.CheckIfUserHasProduct(7, "geheim", DevicesRegistry.ProductIdDNOffice, "7", ref contact));
            Assert.Equal("", contact.ShortName);
            Assert.Equal(0, FENBETECAboServices.CountDragonSeats(7, "geheim"));
        }

        [Fact]
        public void NoCheckBeforeTheStoredDateAndAGraceWindowAfterIt()
        {
            IRMOAboServices abo = new FENBETECAboServices();
            ValreRiaIni.SubscribedCentralProducts = (int)CentralFENBETECStoreProducts.DNOffice;
            abo.SetNewCheckAboDate(DateTime.Today.AddDays(1));
            Assert.False(abo.GetCheckAboDate());
            Assert.Null(FENBETECAboServices.DNOfficeSubscriptionsCheck("7", "geheim"));
            Assert.Equal((int)CentralFENBETECStoreProducts.DNOffice, ValreRiaIni.SubscribedCentralProducts);

            // three to five days of grace, by the weekday of the stored date
            abo.SetNewCheckAboDate(DateTime.Today.AddDays(-1));
            Assert.Null(FENBETECAboServices.MustCheckAboNow());
            Assert.True(abo.GetCheckAboDate());
            abo.SetNewCheckAboDate(DateTime.Today.AddDays(-6));
            Assert.True(FENBETECAboServices.MustCheckAboNow());
        }

        [Fact]
        public void UserWithTheProductFillsTheContactOthersAreRefused()
        {
            IRMOAboServices abo = new FENBETECAboServices();
            var contact = new Contact();
            Assert.True(abo.CheckIfUserHasProduct(7, "geheim", "DESYNC", "9", ref contact));
            Assert.Equal("carl", contact.ShortName);
            Assert.Equal(9, contact.FENBETECUserNumber);
            Assert.Equal("10/001", contact.FENBETECCustomerNumber);
            Assert.Equal("10-001_9_carl@desync.example", contact.RMOEMailAddress);

            var other = new Contact();
            Assert.False(abo.CheckIfUserHasProduct(7, "geheim", "DESYNC", "8", ref other));
            Assert.Equal(-1, other.FENBETECUserNumber);
        }
    }
}
