// Stand-in for the game server's world: accounts, roles (stored as the <User> the client reads), the
// configuration (<Env>) and the share server's data, loaded from world.xml and kept in memory. Each command
// of game.ashx changes this state and is answered from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// The world as XML: commands edit the stored elements and replies are copies of them.
	/// </summary>
	public class World
	{
		private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

		private XElement root;
		private XElement env;
		private HashSet<string> paid = new HashSet<string>();
		private HashSet<string> credited = new HashSet<string>();

		public World(string file)
		{
			root = XElement.Load(file);
			env = root.Element("Env");
			ResolveTimes(root.Elements().Where(e => e.Name != "NewRole"), DateTime.Now);
		}

		public string ServerName { get { return (string)root.Element("ServerName"); } }

		public IEnumerable<string> Notices { get { return Rows(root, "Notices").Select(r => r.Value); } }

		public string HotSaleImage { get { return (string)root.Element("HotSale").Element("Image"); } }

		/// <summary>
		/// The offer while it runs; null once it has ended.
		/// </summary>
		public XElement HotSale()
		{
			XElement sale = root.Element("HotSale");
			return T(sale, "EndTime") > DateTime.Now ? sale : null;
		}

		/// <summary>
		/// The word list's translation into lang; unknown text comes back as it is.
		/// </summary>
		public string Translate(string text, string lang)
		{
			XElement row = Rows(root, "Translations").FirstOrDefault(r => (string)r.Element("Text") == text && string.Equals((string)r.Element("Lang"), lang, StringComparison.OrdinalIgnoreCase));
			return row == null ? text : (string)row.Element("To");
		}

		/// <summary>
		/// Test only: the store's transaction is paid.
		/// </summary>
		public void Pay(string transactionId)
		{
			paid.Add(transactionId);
		}

		/// <summary>
		/// Runs one command of game.ashx and gives its &lt;Result&gt;.
		/// </summary>
		public XElement Command(string cmd, string uid, List<string> a)
		{
			DateTime now = DateTime.Now;
			XElement result = new XElement("Result");
			string code = "0";
			string error;
			if (cmd == "EnterGame" || cmd == "CreateUserRole")
			{
				error = cmd == "EnterGame" ? EnterGame(a, result, now, ref code) : CreateUserRole(a, result, now);
			}
			else
			{
				XElement account = Rows(root, "Accounts").FirstOrDefault(r => (string)r.Element("UID") == uid);
				XElement user = account == null ? null : Role(I(account, "RoleID"));
				if (user == null)
				{
					error = "Please enter the game first.";
				}
				else
				{
					Finish(user, now);
					error = Run(cmd, user, a, result, now);
					if (error == null)
					{
						result.AddFirst(Reply(user, now));
					}
				}
			}
			if (error != null)
			{
				code = code == "0" ? "1" : code;
				result.RemoveNodes();
			}
			result.SetAttributeValue("code", code);
			result.SetAttributeValue("message", error ?? (string)result.Attribute("message") ?? string.Empty);
			result.SetAttributeValue("time", now.ToString(TimeFormat, CultureInfo.InvariantCulture));
			return result;
		}

		private string EnterGame(List<string> a, XElement result, DateTime now, ref string code)
		{
			XElement account = Account(Arg(a, 0));
			if (account == null)
			{
				return "No account.";
			}
			XElement user = Role(I(account, "RoleID"));
			if (user == null)
			{
				code = "2";
				return "Please create your role.";
			}
			Finish(user, now);
			result.Add(Reply(user, now), new XElement(env));
			return null;
		}

		private string CreateUserRole(List<string> a, XElement result, DateTime now)
		{
			XElement account = Account(Arg(a, 0));
			string roleName = Arg(a, 2).Trim();
			string baseName = Arg(a, 3).Trim();
			int race = N(Arg(a, 4));
			if (account == null)
			{
				return "No account.";
			}
			if (Role(I(account, "RoleID")) != null)
			{
				return "This account already has a role.";
			}
			if (roleName.Length == 0 || baseName.Length == 0)
			{
				return "Please enter a name.";
			}
			if (root.Element("Roles").Elements("User").Any(u => string.Equals((string)u.Element("RoleName"), roleName, StringComparison.OrdinalIgnoreCase)))
			{
				return "The name " + roleName + " is already taken.";
			}
			XElement user = new XElement(root.Element("NewRole").Element("User"));
			ResolveTimes(new[] { user }, now);
			int roleID = NewID(root.Element("Roles").Elements("User"), "RoleID");
			int cityID = NewID(root.Descendants("Citys").Elements("row"), "CityID");
			int buildID = NewID(root.Descendants("Builds").Elements("row"), "ID");
			int heroID = NewID(root.Descendants("Heros").Elements("row"), "HeroID");
			XElement city = Rows(user, "Citys").First();
			city.AddFirst(new XElement("CityID", cityID), new XElement("CityName", baseName));
			foreach (XElement build in Rows(city, "Builds"))
			{
				build.AddFirst(new XElement("ID", buildID++));
				if (I(build, "BuildRes") == 71001)
				{
					build.SetElementValue("BuildRes", 70001 + race * 1000);
				}
			}
			foreach (XElement hero in Rows(city, "Heros"))
			{
				hero.AddFirst(new XElement("HeroID", heroID++), new XElement("RoleID", roleID), new XElement("CityID", cityID));
			}
			XElement task = Rows(env, "NewerTasks").Where(t => I(t, "ID") / 1000 == 90 + race).OrderBy(t => I(t, "ID")).FirstOrDefault();
			user.AddFirst(new XElement("RoleID", roleID), new XElement("RoleName", roleName), new XElement("Race", race),
				new XElement("MainCityID", cityID), new XElement("CurNewerTask", task == null ? 0 : I(task, "ID")));
			root.Element("Roles").Add(user);
			account.SetElementValue("RoleID", roleID);
			root.Element("Broadcasts").Add(new XElement("row", "Welcome " + roleName + ", our newest commander!"));
			result.Add(Reply(user, now), new XElement(env));
			return null;
		}

		/// <summary>
		/// The command's work on the role: null when done, else the message of its refusal.
		/// </summary>
		private string Run(string cmd, XElement user, List<string> a, XElement result, DateTime now)
		{
			XElement city = Rows(user, "Citys").FirstOrDefault(c => I(c, "CityID") == N(Arg(a, 0)));
			XElement build, hero, row;
			switch (cmd)
			{
				case "My_Heart":
					result.Add(new XElement("Broadcast", Rows(root, "Broadcasts").Select(r => r.Value).LastOrDefault() ?? string.Empty));
					return null;

				case "View_HeroInfo":
					hero = Heroes(root.Element("Roles")).FirstOrDefault(h => I(h, "HeroID") == N(Arg(a, 0)));
					if (hero == null)
					{
						return "No such hero.";
					}
					result.Add(new XElement("Hero", Hero(new XElement(hero), now).Elements()));
					return null;

				case "War_StatusCheck":
					XElement battles = new XElement("Battles");
					foreach (XElement h in Heroes(user).Where(h => I(h.Element("Action"), "Action") == 1 && T(h.Element("Action"), "ETime") <= now).ToList())
					{
						XElement act = h.Element("Action");
						bool win = I(h, "Attack") > I(act, "Defense");
						battles.Add(new XElement("row", new XElement("HeroID", I(h, "HeroID")), new XElement("Result",
							(string)h.Element("HeroName") + " attacked " + Dest(act) + ": " + (win ? "victory!" : "defeat."))));
						Idle(h);
					}
					result.Add(battles);
					return null;

				case "My_CityCollectRes":
					build = city == null ? null : Rows(city, "Builds").FirstOrDefault(b => I(b, "ID") == N(Arg(a, 1)));
					if (build == null || I(build, "AddResID") == 0 || I(build, "Status") == 1 || I(build, "Status") == 2)
					{
						return "Nothing to collect here.";
					}
					int task = I(user, "CurNewerTask") % 1000;
					int resID = I(build, "AddResID");
					if (T(build, "NextCollectTime") > now && !(task == 3 && resID == 10001) && !(task == 4 && resID == 10002))
					{
						return "Nothing to collect yet.\\nCome back later.";
					}
					XElement res = BuildRes(I(build, "BuildRes"));
					int count = I(res, "ResCount") * Math.Max(1, I(build, "Level"));
					AddCount(user, "Res", resID, count);
					SetTime(build, "NextCollectTime", now.AddSeconds(I(res, "Interval")));
					result.Add(new XElement("CollectRes", new XElement("BuildID", I(build, "ID")), new XElement("AddResID", resID), new XElement("AddResCount", count)));
					return null;

				case "My_DailyPrize":
					if (T(user, "LastDailyPrize").Date < now.Date)
					{
						int money = I(env.Element("Params"), "DailyPrizeMoney");
						Add(user, "Money", money);
						SetTime(user, "LastDailyPrize", now);
						result.SetAttributeValue("message", "Daily prize: you receive " + money + " gold!");
					}
					return null;

				case "My_FuncUse":
					return FuncUse(user, a, now);

				case "My_EquipMake":
					XElement equip = Rows(env, "EquipRes").FirstOrDefault(e => I(e, "ResID") == N(Arg(a, 0)));
					XElement rel = equip == null ? null : equip.Element("Rel");
					if (rel == null)
					{
						return "This can't be made.";
					}
					foreach (XElement need in Rows(rel, "Items"))
					{
						if (Rows(user, "Equips").Where(e => I(e, "ResID") == I(need, "ID")).Sum(e => I(e, "Count")) < I(need, "Count"))
						{
							return "Not enough materials.";
						}
					}
					if (I(user, "Money") < I(rel, "Money"))
					{
						return "Not enough gold.";
					}
					foreach (XElement need in Rows(rel, "Items"))
					{
						int left = I(need, "Count");
						foreach (XElement stack in Rows(user, "Equips").Where(e => I(e, "ResID") == I(need, "ID")).ToList())
						{
							int take = Math.Min(left, I(stack, "Count"));
							left -= take;
							Add(stack, "Count", -take);
							if (I(stack, "Count") == 0)
							{
								stack.Remove();
							}
						}
					}
					Add(user, "Money", -I(rel, "Money"));
					AddEquip(user, I(equip, "ResID"), 1);
					return null;

				case "My_EquipRemove":
					row = Rows(user, "Equips").FirstOrDefault(e => I(e, "EquipID") == N(Arg(a, 0)));
					if (row == null || I(row, "MoneySell") == 0)
					{
						return "This can't be sold.";
					}
					Add(user, "Money", I(row, "MoneySell") * I(row, "Count"));
					row.Remove();
					return null;

				case "My_AddPoint":
					XElement product = Rows(root, "Products").FirstOrDefault(p => (string)p.Element("ID") == Arg(a, 0));
					string tid = Arg(a, 1).StartsWith("playPhone") ? Arg(a, 1).Substring("playPhone".Length) : Arg(a, 1);
					if (product == null)
					{
						return "Unknown product " + Arg(a, 0) + ".";
					}
					if (!paid.Contains(tid))
					{
						return "The purchase " + tid + " has not been paid.";
					}
					if (!credited.Add(tid))
					{
						return "The purchase " + tid + " has been credited already.";
					}
					int points = (int)(I(product, "Point") * Math.Max(1, N(Arg(a, 2))) * D(env.Element("Params"), "AddPointRate"));
					Add(user, "Point", points);
					result.Add(new XElement("AddPoint", new XElement("Point", points)));
					return null;

				case "My_EventList":
					result.Add(new XElement("UserEvent", Rows(user, "Events").Where(e => (string)e.Element("Shared") == string.Empty).Select(e => new XElement(e))));
					return null;

				case "My_EventShare":
					row = Rows(user, "Events").FirstOrDefault(e => I(e, "ID") == N(Arg(a, 0)));
					if (row == null)
					{
						return "No such event.";
					}
					List<string> platforms = ((string)row.Element("Shared") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
					if (platforms.Contains(Arg(a, 1)))
					{
						return "Already shared on " + Arg(a, 1) + ".";
					}
					XElement resEvent = Rows(env, "EnvUserEvent").FirstOrDefault(e => I(e, "EventID") == I(row, "EventID"));
					int eventPoint = platforms.Count == 0 && resEvent != null ? I(resEvent, "Point") : 0;
					platforms.Add(Arg(a, 1));
					row.SetElementValue("Shared", string.Join(",", platforms));
					Add(user, "Point", eventPoint);
					result.Add(new XElement("UserEventShare", new XElement("Point", eventPoint)));
					return null;

				case "My_DailyShare":
					int sharePoint = T(user, "LastDailyShareTime").Date < now.Date ? I(env.Element("Params"), "DailySharePoint") : 0;
					SetTime(user, "LastDailyShareTime", now);
					Add(user, "Point", sharePoint);
					result.Add(new XElement("UserDailyShare", new XElement("AddPoint", sharePoint)));
					return null;

				case "My_GetLastDailyShareTime":
					result.Add(new XElement("UserDailyShare", new XElement("LastTime", (string)user.Element("LastDailyShareTime") ?? string.Empty)));
					return null;

				case "My_GameComment":
					if (user.Element("Commented") != null)
					{
						return "You have rated the game already.";
					}
					int commentPoint = I(env.Element("Params"), "CommentPoint");
					user.Add(new XElement("Commented", 1));
					Add(user, "Point", commentPoint);
					result.Add(new XElement("UserComment", new XElement("Point", commentPoint)));
					return null;

				case "My_CityHelpAgainstKick":
					hero = city == null ? null : Helpers(city, now).FirstOrDefault(h => I(h, "HeroID") == N(Arg(a, 1)));
					if (hero == null)
					{
						return "The hero is not helping this city.";
					}
					Idle(hero);
					result.Add(new XElement("HelpAgainst", Helpers(city, now).Select(h => Hero(new XElement(h), now))));
					return null;

				case "My_CityHelpAgainstList":
					if (city == null)
					{
						return "No such city.";
					}
					result.Add(new XElement("HelpAgainst", Helpers(city, now).Select(h => Hero(new XElement(h), now))));
					return null;

				case "Mail_Opr":
					row = Rows(user, "Mails").FirstOrDefault(m => I(m, "ID") == N(Arg(a, 0)));
					if (row == null || I(row, "Opr") != 0)
					{
						return "The mail can't be answered.";
					}
					row.SetElementValue("Opr", N(Arg(a, 1)));
					return null;

				case "My_BuildNew":
					XElement newRes = BuildRes(N(Arg(a, 3)));
					if (city == null || newRes == null)
					{
						return "Can't build that here.";
					}
					if (Rows(city, "Builds").Any(b => I(b, "X") == N(Arg(a, 1)) && I(b, "Y") == N(Arg(a, 2))))
					{
						return "The plot is taken.";
					}
					if (I(user, "Money") < I(newRes, "Money"))
					{
						return "Not enough gold.";
					}
					Add(user, "Money", -I(newRes, "Money"));
					int newID = NewID(root.Descendants("Builds").Elements("row"), "ID");
					DateTime built = now.AddSeconds(I(newRes, "Time"));
					city.Element("Builds").Add(new XElement("row", new XElement("ID", newID), new XElement("X", N(Arg(a, 1))), new XElement("Y", N(Arg(a, 2))),
						new XElement("Status", 1), new XElement("AddResID", I(newRes, "AddResID")), new XElement("NextCollectTime", built.AddSeconds(I(newRes, "Interval")).ToString(TimeFormat, CultureInfo.InvariantCulture)),
						new XElement("BuildRes", I(newRes, "ID")), new XElement("Level", 1)));
					AddJob(user, newID, now, built, (string)newRes.Element("Name"));
					return null;

				case "My_BuildUp":
					build = city == null ? null : Rows(city, "Builds").FirstOrDefault(b => I(b, "ID") == N(Arg(a, 1)));
					if (build == null || I(build, "Status") != 0)
					{
						return "The building can't be upgraded now.";
					}
					XElement upRes = BuildRes(I(build, "BuildRes"));
					int level = I(build, "Level") + 1;
					if (I(user, "Money") < I(upRes, "Money") * level)
					{
						return "Not enough gold.";
					}
					Add(user, "Money", -I(upRes, "Money") * level);
					build.SetElementValue("Status", 3);
					AddJob(user, I(build, "ID"), now, now.AddSeconds(I(upRes, "Time") * level), (string)upRes.Element("Name") + " Lv " + level);
					return null;

				case "My_BuildDel":
					row = city == null ? null : Rows(city, "RuinList").FirstOrDefault(r => I(r, "ID") == N(Arg(a, 1)) && I(r, "Count") == 1);
					if (row == null)
					{
						return "No ruin there.";
					}
					row.SetElementValue("Count", 0);
					return null;

				case "My_NewerTaskSubmit":
					int cur = I(user, "CurNewerTask");
					if (cur == 0)
					{
						return "The tutorial is over.";
					}
					XElement next = Rows(env, "NewerTasks").Where(t => I(t, "ID") > cur && I(t, "ID") / 1000 == cur / 1000).OrderBy(t => I(t, "ID")).FirstOrDefault();
					user.SetElementValue("CurNewerTask", next == null ? 0 : I(next, "ID"));
					if (next == null)
					{
						// The recruit quests are done: event 1000 is reached.
						user.Element("Events").Add(new XElement("row", new XElement("ID", NewID(Rows(user, "Events"), "ID")), new XElement("EventID", 1000), new XElement("Shared")));
						result.Add(new XElement("EventChange", 1));
					}
					return null;
			}
			return "Unknown command " + cmd + ".";
		}

		/// <summary>
		/// My_FuncUse a=FuncID&amp;a=args...&amp;a=elapsedHours, priced as ConsumeUI shows it.
		/// </summary>
		private string FuncUse(XElement user, List<string> a, DateTime now)
		{
			int funcID = N(Arg(a, 0));
			XElement func = Rows(env, "PointFuncs").FirstOrDefault(f => I(f, "FuncID") == funcID);
			if (func == null)
			{
				return "Unknown function.";
			}
			int price = I(func, "Point");
			XElement hero = null, job = null;
			List<int[]> goods = new List<int[]>();
			switch (funcID)
			{
				case 1: // Hero_Rename: cityID, heroID, name
				case 5: // War_MarchTimeHalf: cityID, heroID
					hero = Heroes(user).FirstOrDefault(h => I(h, "HeroID") == N(Arg(a, 2)));
					if (hero == null || (funcID == 1 && Arg(a, 3).Trim().Length == 0) || (funcID == 5 && T(hero.Element("Action"), "ETime") <= now))
					{
						return funcID == 1 ? "Please enter a name." : "The hero is not marching.";
					}
					break;
				case 2: // Build_Complete, Unit_Complete, Tech_Complete: [cityID,] buildID
				case 3:
				case 4:
					job = Rows(user, funcID == 2 ? "BuildJobs" : funcID == 3 ? "SoldierJobs" : "TechJobs").FirstOrDefault(j => I(j, "BuildID") == N(Arg(a, a.Count - 2)));
					if (job == null)
					{
						return "No such job.";
					}
					int longHour = (int)Math.Ceiling((T(job, "ETime") - T(job, "STime")).TotalSeconds / 3600);
					int elapsed = (int)Math.Floor((now - T(job, "STime")).TotalHours);
					price *= longHour + elapsed;
					break;
				case 6: // Mission_Goods_Replenish: "id,count|id,count"
					price = 0;
					foreach (string item in Arg(a, 1).Split('|', StringSplitOptions.RemoveEmptyEntries))
					{
						int[] idCount = item.Split(',').Select(N).ToArray();
						XElement res = Rows(env, "EquipRes").FirstOrDefault(e => I(e, "ResID") == idCount[0]);
						price += res == null ? 0 : idCount[1] * I(res, "PointSell");
						goods.Add(idCount);
					}
					break;
			}
			if (I(user, "Point") < price)
			{
				return "Not enough points.";
			}
			Add(user, "Point", -price);
			switch (funcID)
			{
				case 1:
					hero.SetElementValue("HeroName", Arg(a, 3).Trim());
					break;
				case 2:
				case 3:
				case 4:
					SetTime(job, "ETime", now);
					Finish(user, now);
					break;
				case 5:
					SetTime(hero.Element("Action"), "ETime", now.AddTicks((T(hero.Element("Action"), "ETime") - now).Ticks / 2));
					break;
				case 6:
					foreach (int[] idCount in goods)
					{
						AddEquip(user, idCount[0], idCount[1]);
					}
					break;
			}
			return null;
		}

		/// <summary>
		/// Ends the role's jobs whose time has come: a building built or upgraded becomes Normal.
		/// </summary>
		private void Finish(XElement user, DateTime now)
		{
			foreach (string list in new[] { "BuildJobs", "TechJobs", "SoldierJobs" })
			{
				foreach (XElement job in Rows(user, list).Where(j => T(j, "ETime") <= now).ToList())
				{
					XElement build = Rows(user, "Citys").SelectMany(c => Rows(c, "Builds")).FirstOrDefault(b => I(b, "ID") == I(job, "BuildID"));
					if (list == "BuildJobs" && build != null)
					{
						if (I(build, "Status") == 3)
						{
							Add(build, "Level", 1);
						}
						build.SetElementValue("Status", 0);
					}
					job.Remove();
				}
			}
		}

		/// <summary>
		/// The role as sent: a copy with the heroes' action texts and WarHint, the heroes on the march.
		/// </summary>
		private XElement Reply(XElement user, DateTime now)
		{
			XElement copy = new XElement(user);
			foreach (XElement hero in Heroes(copy))
			{
				Hero(hero, now);
			}
			copy.SetElementValue("WarHint", null);
			copy.Add(new XElement("WarHint", Heroes(copy).Where(h => I(h.Element("Action"), "Action") != 0 && T(h.Element("Action"), "ETime") > now).Select(h => new XElement(h))));
			return copy;
		}

		/// <summary>
		/// Fills the hero's action texts (ActionStr, StatusStr, DestName) in place.
		/// </summary>
		private XElement Hero(XElement hero, DateTime now)
		{
			XElement act = hero.Element("Action");
			int type = I(act, "Action");
			act.SetElementValue("ActionStr", new[] { "Idle", "Attack", "Help Defense", "Transport" }[type]);
			act.SetElementValue("StatusStr", type == 0 ? string.Empty : T(act, "ETime") > now ? "Arrives in" : "Arrived");
			act.SetElementValue("DestName", Dest(act));
			return hero;
		}

		private string Dest(XElement act)
		{
			XElement city = root.Element("Roles").Descendants("Citys").Elements("row").FirstOrDefault(c => I(c, "CityID") == I(act, "DestCity"));
			return city != null ? (string)city.Element("CityName") : (string)act.Element("DestName") ?? string.Empty;
		}

		/// <summary>
		/// The heroes of any role that have arrived to help defend the city.
		/// </summary>
		private IEnumerable<XElement> Helpers(XElement city, DateTime now)
		{
			return Heroes(root.Element("Roles")).Where(h => I(h.Element("Action"), "Action") == 2 && I(h.Element("Action"), "DestCity") == I(city, "CityID") && T(h.Element("Action"), "ETime") <= now).ToList();
		}

		/// <summary>
		/// The hero is back home, doing nothing.
		/// </summary>
		private static void Idle(XElement hero)
		{
			hero.Element("Action").ReplaceWith(new XElement("Action", new XElement("Action", 0), new XElement("Status", 0)));
		}

		private static IEnumerable<XElement> Heroes(XElement scope)
		{
			return scope.Descendants("Heros").Elements("row");
		}

		private XElement Account(string uid)
		{
			if (uid.Length == 0)
			{
				return null;
			}
			XElement account = Rows(root, "Accounts").FirstOrDefault(r => (string)r.Element("UID") == uid);
			if (account == null)
			{
				// A new player: the account exists from its first entry, without a role.
				account = new XElement("row", new XElement("UID", uid), new XElement("RoleID", 0));
				root.Element("Accounts").Add(account);
			}
			return account;
		}

		private XElement Role(int roleID)
		{
			return roleID == 0 ? null : root.Element("Roles").Elements("User").FirstOrDefault(u => I(u, "RoleID") == roleID);
		}

		private XElement BuildRes(int id)
		{
			return Rows(env, "BuildRes").FirstOrDefault(b => I(b, "ID") == id);
		}

		private void AddJob(XElement user, int buildID, DateTime start, DateTime end, string name)
		{
			user.Element("BuildJobs").Add(new XElement("row", new XElement("JobID", NewID(Rows(user, "BuildJobs"), "JobID")), new XElement("BuildID", buildID),
				new XElement("STime", start.ToString(TimeFormat, CultureInfo.InvariantCulture)), new XElement("ETime", end.ToString(TimeFormat, CultureInfo.InvariantCulture)), new XElement("ObjName", name)));
		}

		/// <summary>
		/// Puts count of the configuration's piece into the pack: materials (items) stack, other pieces come one a row.
		/// </summary>
		private void AddEquip(XElement user, int resID, int count)
		{
			XElement res = Rows(env, "EquipRes").First(e => I(e, "ResID") == resID);
			XElement stack = Rows(user, "Equips").FirstOrDefault(e => I(e, "ResID") == resID && I(e, "equipType") == 10);
			if (stack != null)
			{
				Add(stack, "Count", count);
				return;
			}
			int id = NewID(root.Descendants("Equips").Elements("row"), "EquipID");
			for (int i = 0; i < (I(res, "equipType") == 10 ? 1 : count); i++)
			{
				XElement piece = new XElement("row", new XElement("EquipID", id + i), res.Elements().Where(e => e.Name != "Rel"));
				piece.SetElementValue("Count", I(res, "equipType") == 10 ? count : 1);
				user.Element("Equips").Add(piece);
			}
		}

		private static void AddCount(XElement user, string list, int id, int count)
		{
			XElement row = Rows(user, list).FirstOrDefault(r => I(r, "ID") == id);
			if (row == null)
			{
				user.Element(list).Add(row = new XElement("row", new XElement("ID", id), new XElement("Count", 0)));
			}
			Add(row, "Count", count);
		}

		/// <summary>
		/// Turns the "+N" / "-N" times of the data file into times N seconds from now.
		/// </summary>
		private static void ResolveTimes(IEnumerable<XElement> scope, DateTime now)
		{
			foreach (XElement e in scope.SelectMany(s => s.DescendantsAndSelf()))
			{
				if (!e.HasElements && e.Name.LocalName.EndsWith("Time") && Regex.IsMatch(e.Value, @"^[+-]\d+$"))
				{
					e.Value = now.AddSeconds(int.Parse(e.Value)).ToString(TimeFormat, CultureInfo.InvariantCulture);
				}
			}
		}

		private static IEnumerable<XElement> Rows(XElement node, string list)
		{
			return node == null || node.Element(list) == null ? Enumerable.Empty<XElement>() : node.Element(list).Elements("row");
		}

		private static int NewID(IEnumerable<XElement> rows, string field)
		{
			return rows.Select(r => I(r, field)).DefaultIfEmpty(0).Max() + 1;
		}

		private static string Arg(List<string> a, int i)
		{
			return i >= 0 && i < a.Count ? a[i] : string.Empty;
		}

		private static int N(string s)
		{
			int i;
			int.TryParse(s, out i);
			return i;
		}

		private static int I(XElement node, string name)
		{
			return node == null || node.Element(name) == null ? 0 : N(node.Element(name).Value);
		}

		private static double D(XElement node, string name)
		{
			double d;
			double.TryParse((string)node.Element(name), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
			return d;
		}

		private static DateTime T(XElement node, string name)
		{
			DateTime t;
			DateTime.TryParseExact(node == null ? null : (string)node.Element(name), TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out t);
			return t;
		}

		private static void Add(XElement node, string name, int amount)
		{
			node.SetElementValue(name, I(node, name) + amount);
		}

		private static void SetTime(XElement node, string name, DateTime time)
		{
			node.SetElementValue(name, time.ToString(TimeFormat, CultureInfo.InvariantCulture));
		}
	}
}
