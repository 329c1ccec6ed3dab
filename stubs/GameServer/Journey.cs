// Stand-in game server, the journey (Journey.php): bosses a player has found, fought for points with the default
// deck, point targets, ranks and friends' contributions; GetUserinfo's JourneyActStatus is world.json "newUser"'s.
// world.json "journey": boss "kinds" (HP, cards "id_level", flee time, coins a fight, points of a catch, awards of the
// blow that catches), "found" (the kinds a new player has found), "hpPerPoint" (HP taken off for a point),
// "cardPoint" (points a fight for each act card in the deck), "contributeRate" (percent of one's points owed to each
// friend), "cdTime" (seconds between fights), "clearCD" {time, cash}, "targets" [{point, reward}], "rankRewards",
// "actCards". Per account State["journey"]: {points, reached [1-based targets paid], cdUntil, rulesShown,
// contributions {friend's Uid: points}, bosses [{UserJourneyId, JourneyId, Finder (Uid), FleeAt, HPCurrent, Status
// (2 caught), enableAward, LastAttacker (Uid), attackers [{Uid, HP, Round, Card}]}]}; chips from awards go to
// State["chips"] {CardId: number}.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Journey
{
    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public static void Register(GameServer server)
    {
        JsonObject world = server.World["journey"].AsObject();
        int next = 0;

        server.AccountCreated += account =>
        {
            var bosses = new JsonArray();
            foreach (JsonNode id in world["found"].AsArray())
            {
                JsonNode kind = Kind(world, id.ToString());
                bosses.Add(new JsonObject
                {
                    ["UserJourneyId"] = (++next).ToString(), ["JourneyId"] = id.ToString(), ["Finder"] = account.Uid,
                    ["FleeAt"] = Now + Battle.Int(kind["FleeTime"]), ["HPCurrent"] = Battle.Int(kind["HP"]), ["Status"] = 1,
                    ["enableAward"] = 0, ["LastAttacker"] = "", ["attackers"] = new JsonArray(),
                });
            }
            account.State["journey"] = new JsonObject
            {
                ["points"] = 0, ["reached"] = new JsonArray(), ["cdUntil"] = 0, ["rulesShown"] = false,
                ["contributions"] = new JsonObject(), ["bosses"] = bosses,
            };
        };

        server.Handle("Journey.php/GetUserJourneysStatus", req =>
        {
            JsonObject mine = Mine(req.Account);
            int points = Battle.Int(mine["points"]);
            JsonNode target = world["targets"].AsArray().FirstOrDefault(t => Battle.Int(t["point"]) > points);
            JsonNode reward = target?["reward"];
            int type = reward == null ? 0 : reward["coins"] != null ? 1 : reward["cash"] != null ? 2 : reward["cardChip"] != null ? 3 : reward["card"] != null ? 4 : 0;
            var status = new JsonObject
            {
                ["journeyList"] = new JsonArray(mine["bosses"].AsArray().Select(b => (JsonNode)Row(server, world, b)).ToArray()),
                ["userPointRank"] = server.Ranked(Points).IndexOf(req.Account) + 1,
                ["userPoints"] = points,
                ["nextPoint"] = Battle.Int((target ?? world["targets"].AsArray().Last())["point"]),
                ["nextPointAward"] = new JsonObject
                {
                    ["type"] = type,
                    ["value"] = type switch
                    {
                        1 => reward["coins"].DeepClone(), 2 => reward["cash"].DeepClone(), 3 => reward["cardChipNum"][0].DeepClone(),
                        4 => reward["card"][0].DeepClone(), _ => 0,
                    },
                },
            };
            // The rules and the event's cards come up the first time the journey is opened.
            if (!(bool)mine["rulesShown"])
            {
                mine["rulesShown"] = true;
                status["actCards"] = world["actCards"].DeepClone();
            }
            return GameServer.Ok(new JsonObject { ["journeyList"] = status });
        });

        server.Handle("Journey.php/GetUserJourneyInfo", req =>
        {
            JsonNode boss = Boss(req.Account, req.Field("userJourneyId"));
            if (boss == null) return GameServer.Error("No such boss.");
            JsonNode kind = Kind(world, boss["JourneyId"].ToString());
            JsonObject info = Row(server, world, boss);
            int cd = CD(req.Account);
            info["JourneyBigAvatar"] = server.Url + "journey/" + kind["JourneyBigAvatar"];
            info["CDTimeStatus"] = cd == 0 ? 1 : 0;
            info["CDTime"] = cd;
            info["max_cd_time"] = world["maxCDTime"].DeepClone();
            info["clear_cd_time"] = world["clearCD"].DeepClone();
            info["HpRankList"] = new JsonArray(Attackers(boss).Select(a => (JsonNode)new JsonObject
            {
                ["NickName"] = Name(server, a["Uid"].ToString()), ["HP"] = Battle.Int(a["HP"]), ["Round"] = Battle.Int(a["Round"]),
            }).ToArray());
            return GameServer.Ok(new JsonObject { ["userJourneyInfo"] = info });
        });

        // The default deck against the boss, its HP as the foe's hero's; a fight that beats it catches it.
        server.Handle("Journey.php/JourneyFight", req =>
        {
            Account account = req.Account;
            JsonNode boss = Boss(account, req.Field("userJourneyId"));
            if (boss == null) return GameServer.Error("No such boss.");
            if (Battle.Int(boss["Status"]) == 2) return GameServer.Error("This boss is caught.");
            if (Battle.Int(boss["FleeAt"]) <= Now) return GameServer.Error("This boss has fled.");
            if (CD(account) > 0) return GameServer.Error("Your team is resting.");
            JsonNode kind = Kind(world, boss["JourneyId"].ToString());
            int hp = Battle.Int(boss["HPCurrent"]);
            JsonObject foe = Battle.Npc(server, (string)kind["JourneyName"], kind["JourneyAvatar"].ToString(), Battle.Int(kind["Level"]),
                kind["CardList"].ToString(), "");
            foe["HP"] = hp;
            JsonObject me = Battle.Fighter(server, account);
            Fight fight = Battle.Start(server, me, foe, false);
            int damage = hp - Math.Max(fight.Def.Hp, 0);
            int cards = me["Cards"].AsArray().Count(c => world["actCards"].AsArray().Any(id => id.ToString() == c["CardId"].ToString()));

            JsonNode attacker = Attackers(boss).FirstOrDefault(a => a["Uid"].ToString() == account.Uid);
            if (attacker == null) boss["attackers"].AsArray().Add(attacker = new JsonObject { ["Uid"] = account.Uid, ["HP"] = 0, ["Round"] = 0, ["Card"] = 0 });
            attacker["HP"] = Battle.Int(attacker["HP"]) + damage;
            attacker["Round"] = Battle.Int(attacker["Round"]) + 1;
            attacker["Card"] = Battle.Int(attacker["Card"]) + cards * Battle.Int(world["cardPoint"]);
            boss["HPCurrent"] = fight.Win == 1 ? 0 : hp - damage;
            boss["LastAttacker"] = account.Uid;
            account.State["journey"]["cdUntil"] = Now + Battle.Int(world["cdTime"]);

            int coins = Battle.Int(kind["Coins"]);
            int attackPoint = damage / Battle.Int(world["hpPerPoint"]);
            Battle.Grant(server, account, "Coins_" + coins);
            var award = new JsonObject
            {
                ["Coins"] = coins, ["Cash"] = 0, ["Ticket"] = 0, ["attackPoint"] = attackPoint, ["mvpCDTime"] = Battle.Int(world["cdTime"]),
                ["achievedPointsTarget"] = AddPoints(server, world, account, attackPoint, true),
            };
            var chips = new JsonArray();
            var awardCards = new JsonArray();
            if (fight.Win == 1)
            {
                boss["Status"] = 2;
                boss["enableAward"] = 1;
                JsonNode kill = kind["killAward"];
                award["Cash"] = Battle.Int(kill["Cash"]);
                award["Ticket"] = Battle.Int(kill["Ticket"]);
                Add(account.User, "Cash", Battle.Int(kill["Cash"]));
                Add(account.User, "Ticket", Battle.Int(kill["Ticket"]));
                foreach (JsonNode chip in kill["chips"].AsArray())
                {
                    Add(Chips(account), chip["ChipId"].ToString(), Battle.Int(chip["Num"]));
                    chips.Add(chip.DeepClone());
                }
                foreach (JsonNode card in kill["cards"].AsArray())
                {
                    Battle.Grant(server, account, "Card_" + card);
                    awardCards.Add(card.DeepClone());
                }
            }
            return GameServer.Ok(Battle.Answer(fight, fight.Rounds, new JsonObject
            {
                ["Award"] = award, ["AwardChips"] = chips, ["AwardCards"] = awardCards,
            }));
        });

        // Each started period of clear_cd_time's time costs its cash.
        server.Handle("Journey.php/ClearCDTime", req =>
        {
            int period = Battle.Int(world["clearCD"]["time"]);
            int cash = (CD(req.Account) + period - 1) / period * Battle.Int(world["clearCD"]["cash"]);
            if (Battle.Int(req.Account.User["Cash"]) < cash) return GameServer.Error("Not enough gems.");
            Add(req.Account.User, "Cash", -cash);
            req.Account.State["journey"]["cdUntil"] = 0;
            return GameServer.Ok(new JsonObject { ["Cash"] = cash });
        });

        server.Handle("Journey.php/GetRules", req => GameServer.Ok(new JsonObject { ["actCards"] = world["actCards"].DeepClone() }));

        // A caught boss's points, once: its catch, its finder's, its MVP's (most HP taken off), its last blow's and the
        // act cards'.
        server.Handle("Journey.php/GetJourneyPointReward", req =>
        {
            Account account = req.Account;
            JsonNode boss = Boss(account, req.Field("userJourneyId"));
            if (boss == null || Battle.Int(boss["enableAward"]) != 1) return GameServer.Error("No points to collect.");
            JsonNode kind = Kind(world, boss["JourneyId"].ToString());
            JsonNode points = kind["points"];
            JsonNode attacker = Attackers(boss).FirstOrDefault(a => a["Uid"].ToString() == account.Uid);
            var award = new JsonObject
            {
                ["kill"] = Battle.Int(points["kill"]),
                ["finder"] = boss["Finder"].ToString() == account.Uid ? Battle.Int(points["finder"]) : 0,
                ["mvp"] = Attackers(boss).FirstOrDefault() == attacker ? Battle.Int(points["mvp"]) : 0,
                ["lastAttack"] = boss["LastAttacker"].ToString() == account.Uid ? Battle.Int(points["lastAttack"]) : 0,
                ["card"] = Battle.Int(attacker?["Card"]),
            };
            int total = award.Sum(p => (int)p.Value);
            award["totalPoint"] = total;
            boss["enableAward"] = 0;
            return GameServer.Ok(new JsonObject
            {
                ["pointAward"] = award,
                ["bossInfo"] = new JsonObject { ["Grade"] = kind["Grade"].DeepClone(), ["NickName"] = kind["JourneyName"].DeepClone() },
                ["achievedPointsTarget"] = AddPoints(server, world, account, total, true),
            });
        });

        server.Handle("Journey.php/GetPointsAchievedStatus", req =>
        {
            JsonArray reached = Mine(req.Account)["reached"].AsArray();
            return GameServer.Ok(new JsonObject
            {
                ["pointStatus"] = new JsonArray(world["targets"].AsArray().Select((t, i) => (JsonNode)new JsonObject
                {
                    ["status"] = reached.Any(r => Battle.Int(r) == i + 1) ? 1 : 0, ["point"] = t["point"].DeepClone(), ["reward"] = t["reward"].DeepClone(),
                }).ToArray()),
            });
        });

        server.HandleRanks("Journey.php", Points);

        server.Handle("Journey.php/GetRankRewardList", req => GameServer.Ok(new JsonObject
        {
            ["point"] = Mine(req.Account)["points"].DeepClone(), ["rankRewardList"] = world["rankRewards"].DeepClone(),
        }));

        server.Handle("Journey.php/GetFriendContributeList", req =>
        {
            JsonArray friends = req.Account.State["friends"]?.AsArray() ?? new JsonArray();
            JsonObject owed = Mine(req.Account)["contributions"].AsObject();
            return GameServer.Ok(new JsonObject
            {
                ["friendNum"] = friends.Count,
                ["friendPointsList"] = new JsonArray(friends.Select(f => server.Accounts[f["Uid"].ToString()]).Select(a => (JsonNode)new JsonObject
                {
                    ["friendId"] = a.Uid, ["nickName"] = Name(server, a.Uid), ["level"] = a.User["Level"].DeepClone(),
                    ["totalPoint"] = Battle.Int(Mine(a)["points"]), ["contributePoint"] = Battle.Int(owed[a.Uid]),
                    ["avatar"] = a.User["Avatar"].DeepClone(),
                }).ToArray()),
            });
        });

        // What a friend's points owe the player moves to the player's own points.
        server.Handle("Journey.php/GetContributePoints", req =>
        {
            JsonObject owed = Mine(req.Account)["contributions"].AsObject();
            int point = Battle.Int(owed[req.Field("friendUid") ?? ""]);
            if (point == 0) return GameServer.Error("This friend has no points for you.");
            owed[req.Field("friendUid")] = 0;
            return GameServer.Ok(new JsonObject
            {
                ["point"] = point, ["achievedPointsTarget"] = AddPoints(server, world, req.Account, point, false),
            });
        });
    }

    static JsonObject Mine(Account account) => account.State["journey"].AsObject();

    static JsonNode Kind(JsonObject world, string id) => Battle.Find(world["kinds"], "JourneyId", id);

    static JsonNode Boss(Account account, string id) => Battle.Find(Mine(account)["bosses"], "UserJourneyId", id ?? "");

    static int CD(Account account) => (int)Math.Max(0, Battle.Int(Mine(account)["cdUntil"]) - Now);

    // A boss's attackers, most HP taken off first.
    static List<JsonNode> Attackers(JsonNode boss) => boss["attackers"].AsArray().OrderByDescending(a => Battle.Int(a["HP"])).ToList();

    static string Name(GameServer server, string uid) =>
        server.Accounts.TryGetValue(uid, out Account a) ? a.User["NickName"]?.ToString() ?? "" : "";

    static void Add(JsonObject obj, string key, int n) => obj[key] = (Battle.Int(obj[key]) + n).ToString();

    static JsonObject Chips(Account account) => (account.State["chips"] ??= new JsonObject()).AsObject();

    // The row of a boss that GetUserJourneysStatus lists and GetUserJourneyInfo starts from.
    static JsonObject Row(GameServer server, JsonObject world, JsonNode boss)
    {
        JsonNode kind = Kind(world, boss["JourneyId"].ToString());
        return new JsonObject
        {
            ["UserJourneyId"] = boss["UserJourneyId"].DeepClone(), ["JourneyName"] = kind["JourneyName"].DeepClone(),
            ["Grade"] = kind["Grade"].DeepClone(), ["Level"] = kind["Level"].DeepClone(), ["enableAward"] = Battle.Int(boss["enableAward"]),
            ["Status"] = Battle.Int(boss["Status"]), ["FleeTime"] = Math.Max(0, Battle.Int(boss["FleeAt"]) - Now),
            ["HPCurrent"] = Battle.Int(boss["HPCurrent"]), ["HPCount"] = Battle.Int(kind["HP"]),
            ["Round"] = boss["attackers"].AsArray().Sum(a => Battle.Int(a["Round"])),
            ["NickName"] = Name(server, boss["Finder"].ToString()), ["LastAttackerName"] = Name(server, boss["LastAttacker"].ToString()),
            ["JourneyAvatar"] = kind["JourneyAvatar"].DeepClone(),
        };
    }

    // Adds points; pays each target they reach for the first time (its 1-based number returned). Points won in
    // fights and catches also owe each friend contributeRate percent of them.
    static JsonArray AddPoints(GameServer server, JsonObject world, Account account, int points, bool shared)
    {
        JsonObject mine = Mine(account);
        mine["points"] = Battle.Int(mine["points"]) + points;
        if (shared)
        {
            foreach (JsonNode friend in account.State["friends"]?.AsArray() ?? new JsonArray())
            {
                JsonObject owed = Mine(server.Accounts[friend["Uid"].ToString()])["contributions"].AsObject();
                owed[account.Uid] = Battle.Int(owed[account.Uid]) + points * Battle.Int(world["contributeRate"]) / 100;
            }
        }
        var achieved = new JsonArray();
        JsonArray targets = world["targets"].AsArray();
        for (int i = 0; i < targets.Count; i++)
        {
            if (Battle.Int(mine["points"]) < Battle.Int(targets[i]["point"]) || mine["reached"].AsArray().Any(r => Battle.Int(r) == i + 1)) continue;
            mine["reached"].AsArray().Add(i + 1);
            achieved.Add(i + 1);
            JsonNode reward = targets[i]["reward"];
            Add(account.User, "Coins", Battle.Int(reward["coins"]));
            Add(account.User, "Cash", Battle.Int(reward["cash"]));
            Add(account.User, "Ticket", Battle.Int(reward["ticket"]));
            foreach (JsonNode card in reward["card"]?.AsArray() ?? new JsonArray()) Battle.Grant(server, account, "Card_" + card);
            for (int c = 0; c < (reward["cardChip"]?.AsArray().Count ?? 0); c++)
                Add(Chips(account), reward["cardChip"][c].ToString(), Battle.Int(reward["cardChipNum"][c]));
        }
        return achieved;
    }

    // A player's points (0 before its first journey call).
    static int Points(Account account) => account.State["journey"] == null ? 0 : Battle.Int(Mine(account)["points"]);
}
