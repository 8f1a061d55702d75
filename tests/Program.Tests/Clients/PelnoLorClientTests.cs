/*
 * Exercises the PelnoLor clients against the in-process stub server. Each test builds its own
 * PelnoLorStand, so it gets its own port, department and in-memory cache and sees no other test's
 * data or cached answers. A test calls client methods and then checks two things: the typed data
 * they return, and what the stub recorded, meaning the raw requests in Server.Requests and the
 * users, purchases, tags and codes kept by Server.PelnoLor. Guests are created through the client
 * with CreateGuest, while promocodes are seeded straight into the stub.
 */
using System.Collections.Generic;
using System.Linq;
using Clients.PelnoLor.Enums;
using Clients.PelnoLor.Models;
using Clients.PelnoLor.Params;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests.Clients
{
    public class PelnoLorClientTests
    {
        /// <summary>
        /// Builds the single phone-keyed pair that most user and promocode calls take to identify
        /// the guest.
        /// </summary>
        private static KeyValuePair<UserIdParam, object> Phone(string phone) => new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, phone);

        /// <summary>
        /// Creates the guest through the client rather than the stub, so the create call is tested
        /// too, and stops right here if its answer is not Ok.
        /// </summary>
        private static void CreateGuest(PelnoLorStand stand, string phone, string name)
        {
            var created = stand.Users.CreateUser(new Dictionary<UserIdParam, object> { { UserIdParam.Phone, phone } },
                new Dictionary<CreateUserParam, object> { { CreateUserParam.FirstName, name } });
            Assert.Equal(PelnoLorStatus.Ok, created.Data.Status);
        }

        /// <summary>
        /// Logs in, then fetches the department that PelnoLorStand seeded as Main street. Every
        /// request other than the login one must carry a Bearer token in its Authorization header.
        /// </summary>
        [Fact]
        public void Login_TokenIsPutOnEveryRequest()
        {
            using var stand = new PelnoLorStand();

            Assert.False(string.IsNullOrEmpty(stand.Login.Login().Data.Token));
            var department = stand.Departments.GetDepartment();

            Assert.True(department.IsSuccessful);
            Assert.Equal("Main street", department.Data.Departments.Single().DepartmentName);
            Assert.All(stand.Server.Requests.Where(r => r.Path != "api/v2/login"),
                r => Assert.StartsWith("Bearer ", r.Headers["Authorization"]));
        }

        /// <summary>
        /// The stub's department has PIN 1234, so PIN 0000 gives no token, and Data itself may be
        /// null. A user call made then is answered 401. Logging in again with 1234 succeeds only if
        /// the refused login was not cached, because the client reads this same Settings object
        /// through its lambda.
        /// </summary>
        [Fact]
        public void Login_WrongPinIsRefusedAndFailuresNotCached()
        {
            using var stand = new PelnoLorStand();
            stand.Settings.PinCode = "0000";

            Assert.Null(stand.Login.Login().Data?.Token);
            Assert.Equal(401, (int)stand.Users.GetUserInfo(Phone("+70000000000"), 0).StatusCode);

            stand.Settings.PinCode = "1234";
            Assert.NotNull(stand.Login.Login().Data.Token);
        }

        /// <summary>
        /// An unknown phone first gives Error. Once the guest is created, the same lookup returns
        /// her, so the Error answer was not cached.
        /// </summary>
        [Fact]
        public void Clients_CachedCallIsNotRepeatedRefusalIsNotCachedAndSafeExecuteRetries()
        {
            using var stand = new PelnoLorStand();
            Assert.Equal(PelnoLorStatus.Error, stand.Users.GetUserInfo(Phone("+79000000001")).Data.Status);
            CreateGuest(stand, "+79000000001", "Anna");
            Assert.Equal("Anna", stand.Users.GetUserInfo(Phone("+79000000001")).Data.FirstName);

            // Two list calls send one request, because the first answer is cached.
            stand.Users.GetCategoriesList();
            stand.Users.GetCategoriesList();
            Assert.Single(stand.Server.Requests, r => r.Path.EndsWith("flat-categories-list"));

            // The stub answers the next two requests 503. AddCustomVar still succeeds: the three
            // custom-vars/add requests are the two refused ones plus the retry that passes.
            stand.Server.FailNextRequests = 2;
            Assert.True(stand.Users.AddCustomVar("+79000000001", "Favorite_Dish", "soup").IsSuccessful);
            Assert.Equal(3, stand.Server.Requests.Count(r => r.Path.EndsWith("custom-vars/add")));
            Assert.Equal("soup", stand.Server.PelnoLor.FindUser("+79000000001").Vars["Favorite_Dish"]);
        }

        [Fact]
        public void Guests_CreateInfoUpdateMergeAndCheckin()
        {
            using var stand = new PelnoLorStand();
            CreateGuest(stand, "+79000000001", "Anna");
            CreateGuest(stand, "+79000000002", "Old");

            var updated = stand.Users.UpdateUser(Phone("+79000000001"), new Dictionary<UpdateUserParam, object>
            {
                { UpdateUserParam.LastName, "Ivanova" }, { UpdateUserParam.Sex, Gender.Female }, { UpdateUserParam.BirthDate, "1990-05-17" }
            }).Data;
            Assert.Equal("Ivanova", updated.LastName);

            // The first name comes from the creation and the rest from the update. The birth date
            // 1990-05-17 comes back as a date in 1990.
            var info = stand.Users.GetUserInfo(Phone("+79000000001")).Data;
            Assert.Equal(("Anna", "Ivanova", Gender.Female, 1990), (info.FirstName, info.LastName, info.Sex, info.BirthDate?.Year));

            stand.Users.AddUserTags(Phone("+79000000002"), new AddTagsParams(), new List<string> { "VIP" });
            // Merging from the second phone into the first removes the source guest from the stub
            // and moves its VIP tag to the target.
            var merged = stand.Users.MergeUsers(new KeyValuePair<FromUserParam, object>(FromUserParam.Phone, "+79000000002"),
                new KeyValuePair<ToUserParam, object>(ToUserParam.Phone, "+79000000001")).Data;
            Assert.Equal(PelnoLorStatus.Ok, merged.Status);
            Assert.Null(stand.Server.PelnoLor.FindUser("+79000000002"));
            Assert.Contains("VIP", stand.Server.PelnoLor.FindUser("+79000000001").Tags);

            Assert.True(stand.Users.CheckinStart("+79000000001").IsSuccessful);
            Assert.True(stand.Server.PelnoLor.FindUser("+79000000001").CheckedIn);
            stand.Users.CheckinStop("+79000000001");
            Assert.False(stand.Server.PelnoLor.FindUser("+79000000001").CheckedIn);

            // The comma-separated value comes back as a FavouriteDish attribute. Its GetSkus
            // splits "sku-1, sku-2" into two SKUs without the space.
            Assert.True(stand.Users.AddCustomVar("+79000000001", "Favorite_Dish", "sku-1, sku-2").IsSuccessful);
            var attributes = stand.Users.GetUserAttributes("+79000000001").Data.Result;
            Assert.Equal(new[] { "sku-1", "sku-2" }, attributes.FavouriteDish.Single().Value.GetSkus());
            Assert.Equal(ResponceStatus.Ok, stand.Users.GetUserActionsBalance(Phone("+79000000001")).Data.Status);
            Assert.Equal(ResponceStatus.Ok, stand.Users.GetMarketingActions("+79000000001").Data.Status);
        }

        [Fact]
        public void Tags_AddListDeleteAndCategories()
        {
            using var stand = new PelnoLorStand();
            CreateGuest(stand, "+79000000001", "Anna");

            stand.Users.AddUserTags(Phone("+79000000001"), new AddTagsParams { CashierName = "Kate" }, new List<string> { "A", "B" });
            Assert.Equal(new[] { "A", "B" }, stand.Users.GetUserTags("+79000000001").Data.Events.Select(t => t.Name));
            // Deleting A answers with the tags left, which is B. The overload without a tag list
            // then leaves B in place.
            var deleted = stand.Users.DeleteUserTags(Phone("+79000000001"), new AddTagsParams(), new List<string> { "A" });
            Assert.Equal(new[] { "B" }, deleted.Data.Events.Select(t => t.Name));
            Assert.Equal(new[] { "B" }, stand.Users.DeleteUserTags(Phone("+79000000001"), new AddTagsParams()).Data.Events.Select(t => t.Name));
            // The first tags/add request carries its parameters as JSON in the params value.
            // store_department_id there is 1, the stand's StoreDepartmentId, even though
            // AddTagsParams set only CashierName.
            var tagParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(stand.Server.Requests.First(r => r.Path.EndsWith("tags/add")).Query["params"]);
            Assert.Equal("1", tagParams["store_department_id"]);

            // A category made by the department client is listed by the user client.
            // GetCategoryTags takes its id as a string.
            var category = stand.Departments.CreateTagsCategory("Guests").Data;
            stand.Departments.CreateTag("Regular", category.Id);
            Assert.Equal("Guests", stand.Users.GetCategoriesList().Data.Data.Single().Name);
            Assert.Equal("Regular", stand.Users.GetCategoryTags(category.Id.ToString()).Data.Data.Single().Name);
        }

        [Fact]
        public void Purchases_CalcCreateDeleteAndAttributes()
        {
            using var stand = new PelnoLorStand();
            // 150 times 2 is 300 and 40.5 times 1 is 40.5, so the total is 340.5. PositionsCount
            // is 2, the number of items, not the quantity of 3.
            var items = new List<Product>
            {
                new Product { Sku = "soup", Price = 150, Quantity = 2 },
                new Product { Sku = "tea", Price = 40.5m, Quantity = 1, ParentPositionNum = 1, IsModifer = true }
            };

            var calc = stand.Purchases.Calc(new Dictionary<CalcParam, object> { { CalcParam.Items, items } }).Data;
            Assert.Equal(340.5m, calc.Cart.TotalPrice);
            Assert.Equal(2, calc.Cart.PositionsCount);

            var created = stand.Purchases.CreatePurchase(new Dictionary<CreatePurchaseParam, object>
            {
                { CreatePurchaseParam.OrderNum, "42" }, { CreatePurchaseParam.Items, items }
            }).Data;
            Assert.Equal(("42", 340.5m), (created.Purchase.OrderNum, created.Purchase.Price));
            // The stub keeps the items as JSON, and the tea's parent position arrives as the
            // string "1".
            Assert.Equal("1", (string)stand.Server.PelnoLor.Purchases["42"].Items[1]["parent_position_num"]);

            // Deleting returns the order number and empties the stub's purchases. Deleting the
            // same number again gives Error.
            Assert.Equal("42", stand.Purchases.DeletePurchase("42").Data.OrderNum);
            Assert.Empty(stand.Server.PelnoLor.Purchases);
            Assert.Equal(ResponceStatus.Error, stand.Purchases.DeletePurchase("42").Data.Status);

            stand.Purchases.CreatePurchaseAttribute("table_num");
            Assert.Equal("table_num", stand.Purchases.GetPurchaseAttribute().Data.Attributes.Single().Alias);
        }

        [Fact]
        public void Promocodes_InfoSearchListAndMtsPremium()
        {
            using var stand = new PelnoLorStand();
            CreateGuest(stand, "+79000000001", "Anna");
            stand.Server.PelnoLor.Promocodes.Add(new Stubs.Services.PelnoLorApi.Promocode { Number = "SPRING" });
            stand.Server.PelnoLor.Promocodes.Add(new Stubs.Services.PelnoLorApi.Promocode { Number = "ANNA", OwnerPhone = "+79000000001" });

            Assert.True(stand.Promocodes.GetPromocodeInfo("SPRING").Data.Promocodes.Single().CanBeApplied);
            Assert.Empty(stand.Promocodes.GetPromocodeInfo("WINTER").Data.Promocodes);
            Assert.Single(stand.Promocodes.SearchPromocode("ANNA", Phone("+79000000001")).Data.Promocodes);
            // Only ANNA is listed for the guest, because SPRING has no owner.
            Assert.Equal("ANNA", stand.Promocodes.GetPromocodesForUser(Phone("+79000000001"), null).Data.Promocodes.Single().Number);

            // This call takes the phone under UserPhone without a plus and sends it unchanged as
            // user_phone. The cart total is 100 for one item at 100.
            var premium = stand.Promocodes.SearchPromocodeMtsPremium(new Dictionary<CalcParam, object>
            {
                { CalcParam.Items, new[] { new Product { Sku = "soup", Price = 100, Quantity = 1 } } }
            }, new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, "79000000001")).Data;
            Assert.Equal(100, premium.Cart.TotalPrice);
            Assert.Equal("79000000001", stand.Server.Requests.Last().Query["user_phone"]);
        }

        [Fact]
        public void Departments_TagsCreateAddAndDelete()
        {
            using var stand = new PelnoLorStand();

            // A null department id makes the client send department_id 1, the stand's department.
            var category = stand.Departments.CreateTagsCategory("Kitchen").Data;
            var tag = stand.Departments.CreateTag("Chef", category.Id).Data;
            stand.Departments.AddTagToDepartment(tag.Id, null);
            Assert.Equal("1", stand.Server.Requests.Last().Query["department_id"]);
            Assert.Equal("Chef", stand.Departments.GetDepartmentTagsCategory().Data.Categories.Single().Tags.Single().Name);
            Assert.Equal(category.Id, stand.Departments.GetDepartmentTags().Data.Tags.Single().CategoryId);

            // Adding the tag again after it is deleted still sends a request. A tag or category
            // made again after deletion gets a new id, so ids are not reused.
            Assert.Equal(ResponceStatus.Ok, stand.Departments.DeleteTag(tag.Id).Data.Status);
            stand.Departments.AddTagToDepartment(tag.Id, null);
            Assert.Equal(2, stand.Server.Requests.Count(r => r.Path.EndsWith("departments/tags/add")));
            Assert.NotEqual(tag.Id, stand.Departments.CreateTag("Chef", category.Id).Data.Id);
            Assert.Equal(ResponceStatus.Ok, stand.Departments.DeleteTagsCategory(category.Id).Data.Status);
            Assert.Empty(stand.Server.PelnoLor.TagCategories);
            Assert.NotEqual(category.Id, stand.Departments.CreateTagsCategory("Kitchen").Data.Id);
        }

        [Fact]
        public void Sender_SmsCodeIsTheOneSent()
        {
            using var stand = new PelnoLorStand();

            // The client returns the code the stub stored for that phone, while the request's text
            // carries the $[sms_code] placeholder rather than the code.
            var code = stand.Sender.SendSmsCode("+79000000001").Data.SmsCode;

            Assert.Equal(stand.Server.PelnoLor.SmsCodes["+79000000001"], code);
            Assert.Equal("$[sms_code]", stand.Server.Requests.Last().Query["text"]);
        }

        [Fact]
        public void Clients_UnreachableServerGivesAnErrorResponse()
        {
            using var stand = new PelnoLorStand();
            // FreePort closes its port before returning, so nothing answers there. The client then
            // gives a failed response holding the exception and no data instead of throwing.
            stand.Settings.Server = $"http://127.0.0.1:{PelnoLorStand.FreePort()}/";

            var response = stand.Sender.SendSmsCode("+79000000001");

            Assert.False(response.IsSuccessful);
            Assert.NotNull(response.ErrorException);
            Assert.Null(response.Data);
        }
    }
}
