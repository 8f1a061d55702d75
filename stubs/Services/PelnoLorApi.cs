// Stand-in for the PelnoLor loyalty API: the paths that Clients.PelnoLor calls, kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs.Services
{
    public class PelnoLorApi
    {
        public class Department
        {
            public string Id, Key, Pin, Name;
        }

        public class User
        {
            public string Id, Phone, Barcode, FirstName, LastName, MiddleName, BirthDate;
            public int Sex;
            public decimal Balance;
            public bool CheckedIn;
            public readonly List<string> Tags = new List<string>();
            public readonly Dictionary<string, string> Vars = new Dictionary<string, string>();
        }

        public class Purchase
        {
            public string Id, OrderNum, UserPhone;
            public decimal Price;
            public JArray Items;
            public JToken Attributes;
        }

        public class Promocode
        {
            public string Number, OwnerPhone;
            public bool CanBeApplied = true;
            public decimal DiscountPercent;
        }

        public class TagCategory
        {
            public int Id;
            public string Name;
            public readonly List<KeyValuePair<int, string>> Tags = new List<KeyValuePair<int, string>>();
        }

        private readonly object _sync = new object();
        private readonly Dictionary<string, Department> _departments = new Dictionary<string, Department>();
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, Func<StubRequest, Department, StubResponse>> _routes;
        private int _nextId = 1;

        public List<User> Users { get; } = new List<User>();
        public Dictionary<string, Purchase> Purchases { get; } = new Dictionary<string, Purchase>();
        public Dictionary<string, int> PurchaseAttributes { get; } = new Dictionary<string, int>();
        public List<Promocode> Promocodes { get; } = new List<Promocode>();
        public List<TagCategory> TagCategories { get; } = new List<TagCategory>();
        public Dictionary<string, string> SmsCodes { get; } = new Dictionary<string, string>();

        /// <summary>The MTS Premium clients whose subscription is active.</summary>
        public HashSet<string> PremiumClients { get; } = new HashSet<string>();

        public PelnoLorApi()
        {
            _routes = new Dictionary<string, Func<StubRequest, Department, StubResponse>>
            {
                ["api/v2/users/add"] = AddUser,
                ["api/v2/users/info"] = (r, d) => WithUser(r, "", user => Ok(UserJson(user))),
                ["api/v2/users/update"] = UpdateUser,
                ["api/v2/users/merge"] = MergeUsers,
                ["api/v2/users/checkin/start"] = (r, d) => WithUser(r, "", user => { user.CheckedIn = true; return Ok(new JObject()); }),
                ["api/v2/users/checkin/stop"] = (r, d) => WithUser(r, "", user => { user.CheckedIn = false; return Ok(new JObject()); }),
                ["api/v2/users/custom-vars/add"] = AddCustomVars,
                ["api/v2/users/attributes/get-values-by-user"] = GetUserAttributes,
                ["api/v2/users/tags/list"] = (r, d) => WithUser(r, "", user => Ok(new JObject { ["events"] = TagsJson(user) })),
                ["api/v2/users/tags/add"] = (r, d) => WithUser(r, "", user => ChangeTags(user, r["tags"], true)),
                ["api/v2/users/tags/delete"] = (r, d) => WithUser(r, "", user => ChangeTags(user, r["tags"], false)),
                ["api/v2/tags/tree/flat-categories-list"] = (r, d) => Ok(new JObject { ["data"] = new JArray(TagCategories.Select(c => CategoryJson(c, null))) }),
                ["api/v2/tags/tree/flat-list"] = GetCategoryTags,
                ["api/v2/marketing-actions/balance"] = (r, d) => WithUser(r, "", user => Ok(new JObject { ["marketing_actions_info"] = new JArray() })),
                ["api/v2/marketing-actions/list"] = (r, d) => WithUser(r, "", user => Ok(new JObject { ["marketing_actions"] = new JArray() })),
                ["api/v2/marketing-actions/calc/light"] = Calc,
                ["api/v2/purchases/new"] = CreatePurchase,
                ["api/v1/purchases/delete"] = DeletePurchase,
                ["api/v2/purchases/purchase-attributes/list"] = (r, d) => Ok(new JObject
                {
                    ["attributes"] = new JArray(PurchaseAttributes.Select(a => new JObject { ["id"] = a.Value, ["alias"] = a.Key, ["value_type"] = "str" }))
                }),
                ["api/v2/purchases/purchase-attributes/add"] = AddPurchaseAttribute,
                ["api/v2/promocodes/info"] = (r, d) => Promocodes_(p => p.Number == r["number"]),
                ["api/v2/promocodes/search"] = (r, d) => Promocodes_(p => p.Number == r["number"]
                    && (p.OwnerPhone == null || p.OwnerPhone == FindUser(r, "")?.Phone)),
                ["api/v2/promocodes/list-for-user"] = (r, d) => WithUser(r, "", user => Promocodes_(p => p.OwnerPhone == user.Phone
                    && (string.IsNullOrEmpty(r["number"]) || p.Number == r["number"]))),
                ["api/v2/partners/departments/list"] = (r, d) => Ok(new JObject
                {
                    ["departments"] = new JArray(_departments.Values.Select(x => new JObject { ["id"] = int.Parse(x.Id), ["name"] = x.Name }))
                }),
                ["api/v2/partners/departments/tags/category/list"] = (r, d) => Ok(new JObject
                {
                    ["categories"] = new JArray(TagCategories.Select(c => CategoryJson(c, new JArray(c.Tags.Select(t => TagJson(c, t))))))
                }),
                ["api/v2/partners/departments/tags/list"] = (r, d) => Ok(new JObject
                {
                    ["tags"] = new JArray(TagCategories.SelectMany(c => c.Tags.Select(t => TagJson(c, t))))
                }),
                ["api/v2/partners/departments/tags/category/create"] = CreateTagCategory,
                ["api/v2/partners/departments/tags/create"] = CreateTag,
                ["api/v2/partners/departments/tags/add"] = (r, d) => FindTag(Int(r["tag_id"])) == null
                    ? Error("tag not found")
                    : Ok(new JObject { ["created"] = true }),
                ["api/v2/partners/departments/tags/delete"] = (r, d) => TagCategories.Any(c => c.Tags.RemoveAll(t => t.Key == Int(r["tag_id"])) > 0)
                    ? Ok(new JObject())
                    : Error("tag not found"),
                ["api/v2/partners/departments/tags/category/delete"] = (r, d) => TagCategories.RemoveAll(c => c.Id == Int(r["category_id"])) > 0
                    ? Ok(new JObject())
                    : Error("category not found"),
                ["api/v2/sender/messages/send/sms-code"] = SendSmsCode
            };
        }

        /// <summary>A department that may log in with its key and pin code.</summary>
        public void AddDepartment(string id, string key, string pin, string name)
        {
            lock (_sync) _departments[id] = new Department { Id = id, Key = key, Pin = pin, Name = name };
        }

        public User FindUser(string phone)
        {
            lock (_sync) return Users.FirstOrDefault(u => u.Phone == phone);
        }

        public StubResponse Handle(StubRequest request)
        {
            lock (_sync)
            {
                if (request.Path == "api/v2/login")
                    return Login(request);
                if (!_routes.TryGetValue(request.Path, out var route))
                    return null;
                var authorization = request.Headers["Authorization"] ?? string.Empty;
                var token = authorization.StartsWith("Bearer ") ? authorization.Substring(7) : null;
                if (token == null || !_tokens.TryGetValue(token, out var departmentId))
                    return StubResponse.Status(401, new { status = "error", message = "invalid token" });
                return route(request, _departments[departmentId]);
            }
        }

        private StubResponse Login(StubRequest request)
        {
            if (!_departments.TryGetValue(request["store_department_id"] ?? string.Empty, out var department)
                || department.Key != request["store_department_key"] || department.Pin != request["pin_code"])
                return StubResponse.Status(403, new { status = "error", message = "wrong department, key or pin code" });
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = department.Id;
            return Ok(new JObject { ["token"] = token, ["enabled"] = true });
        }

        private static StubResponse Ok(JObject json)
        {
            json["status"] = "ok";
            return StubResponse.Ok(json);
        }

        private static StubResponse Error(string message) => StubResponse.Ok(new JObject { ["status"] = "error", ["message"] = message });

        private static int Int(string value) => int.TryParse(value, out var number) ? number : -1;

        private string NewId() => (_nextId++).ToString(CultureInfo.InvariantCulture);

        /// <summary>The user named by the request's phone, user_phone, identificator or user_id (after <paramref name="prefix"/>).</summary>
        private User FindUser(StubRequest request, string prefix)
        {
            string Value(string name) => request[prefix + name];
            return Users.FirstOrDefault(u =>
                (Value("phone") != null && u.Phone == Value("phone"))
                || (Value("user_phone") != null && u.Phone == Value("user_phone"))
                || (Value("identificator") != null && u.Barcode == Value("identificator"))
                || (Value("user_id") != null && u.Id == Value("user_id"))
                || (Value("id") != null && u.Id == Value("id")));
        }

        private StubResponse WithUser(StubRequest request, string prefix, Func<User, StubResponse> action)
        {
            var user = FindUser(request, prefix);
            return user == null ? Error("user not found") : action(user);
        }

        private static JObject UserJson(User user) => new JObject
        {
            ["id"] = user.Id,
            ["phone"] = user.Phone,
            ["identificator"] = user.Barcode,
            ["name"] = user.FirstName,
            ["surname"] = user.LastName,
            ["middle_name"] = user.MiddleName,
            ["birth_date"] = user.BirthDate,
            ["sex"] = user.Sex,
            ["balance"] = user.Balance,
            ["checked_in"] = user.CheckedIn
        };

        private static void Apply(User user, StubRequest request)
        {
            user.FirstName = request["name"] ?? user.FirstName;
            user.LastName = request["surname"] ?? user.LastName;
            user.MiddleName = request["middle_name"] ?? user.MiddleName;
            user.BirthDate = request["birth_date"] ?? user.BirthDate;
            user.Sex = request["sex"] != null ? Int(request["sex"]) : user.Sex;
        }

        private StubResponse AddUser(StubRequest request, Department department)
        {
            var phone = request["phone"] ?? request["user_phone"];
            if (string.IsNullOrEmpty(phone))
                return Error("phone is required");
            if (Users.Any(u => u.Phone == phone))
                return Error("user already exists");
            var user = new User { Id = NewId(), Phone = phone, Barcode = request["identificator"] };
            Apply(user, request);
            Users.Add(user);
            return Ok(UserJson(user));
        }

        private StubResponse UpdateUser(StubRequest request, Department department) =>
            WithUser(request, "", user =>
            {
                Apply(user, request);
                return Ok(UserJson(user));
            });

        private StubResponse MergeUsers(StubRequest request, Department department)
        {
            var from = FindUser(request, "from_user_");
            var to = FindUser(request, "to_user_");
            if (from == null || to == null || from == to)
                return Error("users to merge not found");
            to.Balance += from.Balance;
            to.Tags.AddRange(from.Tags.Except(to.Tags));
            foreach (var variable in from.Vars.Where(v => !to.Vars.ContainsKey(v.Key)))
                to.Vars[variable.Key] = variable.Value;
            Users.Remove(from);
            return Ok(UserJson(to));
        }

        private StubResponse AddCustomVars(StubRequest request, Department department) =>
            WithUser(request, "", user =>
            {
                foreach (var variable in JObject.Parse(request["vars"] ?? "{}").Properties())
                    user.Vars[variable.Name] = (string)variable.Value;
                return Ok(new JObject());
            });

        private StubResponse GetUserAttributes(StubRequest request, Department department) =>
            WithUser(request, "", user =>
            {
                var result = new JObject();
                foreach (var name in (request["attributes"] ?? string.Empty).Split(',').Where(user.Vars.ContainsKey))
                    result[name] = new JArray(new JObject { ["value"] = new JObject { ["ref_type"] = "product", ["ref_id"] = user.Vars[name] } });
                return Ok(new JObject { ["result"] = result });
            });

        private static JArray TagsJson(User user) =>
            new JArray(user.Tags.Select((tag, index) => new JObject { ["id"] = (index + 1).ToString(), ["name"] = tag }));

        private static StubResponse ChangeTags(User user, string tags, bool add)
        {
            foreach (var tag in (tags ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (add && !user.Tags.Contains(tag))
                    user.Tags.Add(tag);
                else if (!add)
                    user.Tags.Remove(tag);
            }

            return Ok(new JObject { ["events"] = TagsJson(user) });
        }

        private static JObject CategoryJson(TagCategory category, JArray tags)
        {
            var json = new JObject { ["id"] = category.Id, ["name"] = category.Name };
            if (tags != null)
                json["tags"] = tags;
            return json;
        }

        private static JObject TagJson(TagCategory category, KeyValuePair<int, string> tag) =>
            new JObject { ["id"] = tag.Key, ["name"] = tag.Value, ["category_id"] = category.Id, ["parent_id"] = category.Id.ToString() };

        private KeyValuePair<int, string>? FindTag(int id) =>
            TagCategories.SelectMany(c => c.Tags).Where(t => t.Key == id).Select(t => (KeyValuePair<int, string>?)t).FirstOrDefault();

        private StubResponse GetCategoryTags(StubRequest request, Department department)
        {
            var tags = TagCategories.Where(c => c.Id.ToString() == request["parent_id"]).SelectMany(c => c.Tags.Select(t => TagJson(c, t))).ToList();
            return Ok(new JObject { ["page"] = 1, ["last_page"] = 1, ["per_page"] = Int(request["per_page"]), ["total"] = tags.Count, ["data"] = new JArray(tags) });
        }

        private StubResponse CreateTagCategory(StubRequest request, Department department)
        {
            if (string.IsNullOrEmpty(request["name"]))
                return Error("name is required");
            var category = new TagCategory { Id = _nextId++, Name = request["name"] };
            TagCategories.Add(category);
            return Ok(new JObject { ["id"] = category.Id, ["name"] = category.Name });
        }

        private StubResponse CreateTag(StubRequest request, Department department)
        {
            var category = TagCategories.FirstOrDefault(c => c.Id == Int(request["category_id"]));
            if (category == null || string.IsNullOrEmpty(request["name"]))
                return Error("category not found");
            var tag = new KeyValuePair<int, string>(_nextId++, request["name"]);
            category.Tags.Add(tag);
            return Ok(new JObject { ["id"] = tag.Key, ["name"] = tag.Value, ["category_id"] = category.Id });
        }

        /// <summary>The cart of the items sent: each position's price times its quantity, less the promocode's discount.</summary>
        private static JObject Cart(JArray items, decimal discountPercent = 0)
        {
            var positions = new JArray(items.Select((item, index) => new JObject
            {
                ["num"] = index + 1,
                ["product"] = new JObject { ["sku"] = item["sku"] },
                ["quantity"] = item["quantity"],
                ["price"] = item["price"],
                ["total_price"] = (decimal)item["price"] * (decimal)item["quantity"],
                ["discount"] = Math.Round((decimal)item["price"] * (decimal)item["quantity"] * discountPercent / 100, 2)
            }));
            return new JObject
            {
                ["positions"] = positions,
                ["positions_count"] = positions.Count,
                ["total_price"] = positions.Sum(p => (decimal)p["total_price"])
            };
        }

        private static JArray Items(StubRequest request) => JArray.Parse(string.IsNullOrEmpty(request["items"]) ? "[]" : request["items"]);

        private StubResponse Calc(StubRequest request, Department department)
        {
            var promocode = Promocodes.FirstOrDefault(p => p.Number == request["promocodes"] && p.CanBeApplied);
            var premium = request["premium_client_id"] != null && PremiumClients.Contains(request["premium_client_id"]);
            return Ok(new JObject
            {
                ["cart"] = Cart(Items(request), promocode?.DiscountPercent ?? 0),
                ["marketing_actions_applied"] = premium ? new JArray(new JObject { ["name"] = "MTS Premium" }) : new JArray(),
                ["possible_marketing_actions"] = new JArray()
            });
        }

        private StubResponse CreatePurchase(StubRequest request, Department department)
        {
            var orderNum = request["order_num"];
            if (string.IsNullOrEmpty(orderNum))
                return Error("order_num is required");
            if (Purchases.ContainsKey(orderNum))
                return Error("purchase already exists");
            var user = FindUser(request, "");
            var cart = Cart(Items(request));
            var purchase = new Purchase
            {
                Id = NewId(),
                OrderNum = orderNum,
                UserPhone = user?.Phone,
                Price = (decimal)cart["total_price"],
                Items = Items(request),
                Attributes = string.IsNullOrEmpty(request["attributes"]) ? null : JToken.Parse(request["attributes"])
            };
            Purchases[orderNum] = purchase;
            return Ok(new JObject
            {
                ["purchase"] = new JObject { ["id"] = purchase.Id, ["order_num"] = orderNum, ["price"] = purchase.Price },
                ["cart"] = cart
            });
        }

        private StubResponse DeletePurchase(StubRequest request, Department department)
        {
            var orderNum = request["order_num"];
            if (orderNum == null || !Purchases.TryGetValue(orderNum, out var purchase))
                return Error("purchase not found");
            Purchases.Remove(orderNum);
            return Ok(new JObject { ["id"] = purchase.Id, ["order_num"] = orderNum });
        }

        private StubResponse AddPurchaseAttribute(StubRequest request, Department department)
        {
            var alias = request["alias"];
            if (string.IsNullOrEmpty(alias))
                return Error("alias is required");
            if (!PurchaseAttributes.ContainsKey(alias))
                PurchaseAttributes[alias] = _nextId++;
            return Ok(new JObject { ["id"] = PurchaseAttributes[alias], ["alias"] = alias, ["value_type"] = request["value_type"] });
        }

        private StubResponse Promocodes_(Func<Promocode, bool> filter) => Ok(new JObject
        {
            ["promocodes"] = new JArray(Promocodes.Where(filter).Select(p => new JObject { ["number"] = p.Number, ["can_be_applied"] = p.CanBeApplied }))
        });

        private StubResponse SendSmsCode(StubRequest request, Department department)
        {
            if (string.IsNullOrEmpty(request["phone"]))
                return Error("phone is required");
            var code = new Random().Next(1000, 10000).ToString(CultureInfo.InvariantCulture);
            SmsCodes[request["phone"]] = code;
            return Ok(new JObject { ["sms_code"] = code });
        }
    }
}
