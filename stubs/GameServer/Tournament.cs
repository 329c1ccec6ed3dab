// Stand-in game server, the tournament ("melee", melee.php): two tracks, "1" paid in coins and "2" in gems, by
// world.json "melee": per track EntryFee, ResetTime (redraws), ResetPrice, WinBonus (paid a won match), Bonus (the
// champion's), Details, Off, and the lengths in seconds of its SignUp, each of its three days (Day) and its results
// (Rest); "Cards" the pool the 15 cards of an entrant are drawn from (level 10); "players" the entrants the server
// brings (made as accounts when a track first opens, signed up at each sign-up with a deck of their first seven
// cards). A track's first cycle starts at the first melee call, the next one when its Rest ends: sign-up, then with 4
// entrants or more three days, each fought at its end. An entrant's State["melee"][type] {CardAll (ids "_"-joined),
// ResetTime, OtherCardId, PrizeCardId ("" unset), Group (1 win, 2 lose, 3 bye), Bonus (won this cycle)}. Day 1
// pairs all (the odd one a bye, with the winners after); day 2 plays each group down to two; day 3 the last four, to
// a champion. At the end each entrant gets the prize card it set. A fight's replay is kept among the attacker's
// State["replays"] (mapstage.php GetReplay), its address in the match's Video.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Tournament
{
    class Track
    {
        public string Type;
        public long Opened = -1;
        public List<Account> Entrants = new List<Account>();
        // Each day fought: every entrant's matches that day, as it sees them.
        public List<Dictionary<Account, JsonArray>> Days = new List<Dictionary<Account, JsonArray>>();
        public List<Account> WinList, LoseList;
        public Account Champion, Last;
    }

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public static void Register(GameServer server)
    {
        var dice = new Random();
        var tracks = new Dictionary<string, Track> { ["1"] = new Track { Type = "1" }, ["2"] = new Track { Type = "2" } };
        List<Account> players = null;

        JsonNode Rules(Track track) => server.World["melee"][track.Type];

        string Draw() => string.Join("_", Enumerable.Range(0, 15).Select(_ =>
        {
            JsonArray pool = server.World["melee"]["Cards"].AsArray();
            return pool[dice.Next(pool.Count)].ToString();
        }));

        JsonObject Enter(Track track, Account account)
        {
            var entry = new JsonObject
            {
                ["CardAll"] = Draw(), ["ResetTime"] = Battle.Int(Rules(track)["ResetTime"]), ["OtherCardId"] = "", ["PrizeCardId"] = "",
                ["Group"] = 0, ["Bonus"] = 0,
            };
            ((account.State["melee"] ??= new JsonObject()).AsObject())[track.Type] = entry;
            track.Entrants.Add(account);
            return entry;
        }

        void Open(Track track, long opened)
        {
            track.Opened = opened;
            track.Last = track.Champion ?? track.Last;
            track.Champion = null;
            track.Entrants.Clear();
            track.Days.Clear();
            players ??= server.World["melee"]["players"].AsArray().Select(seed =>
            {
                Account player = server.NewAccount();
                foreach (string field in new[] { "NickName", "Level", "Avatar", "Sex" })
                    player.User[field] = seed[field].ToString();
                player.User["HP"] = Battle.HeroHP(server, Battle.Int(seed["Level"]));
                return player;
            }).ToList();
            foreach (Account player in players)
            {
                JsonObject entry = Enter(track, player);
                string[] cards = entry["CardAll"].ToString().Split('_');
                entry["OtherCardId"] = string.Join("_", cards.Take(6));
                entry["PrizeCardId"] = cards[6];
            }
        }

        // Plays the days whose end has come and opens the next cycle when the results' time is over.
        void Advance(Track track)
        {
            JsonNode rules = Rules(track);
            if (track.Opened < 0) Open(track, Now);
            while (true)
            {
                long signUp = Battle.Int(rules["SignUp"]), day = Battle.Int(rules["Day"]), t = Now - track.Opened;
                while (track.Entrants.Count >= 4 && track.Days.Count < 3 && t >= signUp + (track.Days.Count + 1) * day)
                    Play(track);
                long period = signUp + 3 * day + Battle.Int(rules["Rest"]);
                if (period <= 0 || t < period) return;
                Open(track, track.Opened + period);
            }
        }

        // 1 sign-up, 2 signed up, 0 running, 3 over, 4 too few, 5 off.
        int Phase(Track track, Account account)
        {
            JsonNode rules = Rules(track);
            if (rules["Off"]?.GetValue<bool>() == true) return 5;
            Advance(track);
            if (Now - track.Opened < Battle.Int(rules["SignUp"])) return track.Entrants.Contains(account) ? 2 : 1;
            if (track.Entrants.Count < 4) return 4;
            return track.Days.Count < 3 ? 0 : 3;
        }

        JsonObject Entry(Track track, Account account) => account.State["melee"]?[track.Type]?.AsObject();

        void Pay(Track track, Account account, int amount)
        {
            JsonObject entry = Entry(track, account);
            entry["Bonus"] = Battle.Int(entry["Bonus"]) + amount;
            string money = track.Type == "1" ? "Coins" : "Cash";
            account.User[money] = (Battle.Int(account.User[money]) + amount).ToString();
        }

        JsonObject Who(Track track, Account account)
        {
            var who = new JsonObject();
            foreach (string field in new[] { "NickName", "Avatar", "Sex" })
                who[field] = account.User[field]?.ToString() ?? "0";
            who["Uid"] = account.Uid;
            if (track != null) who["Group"] = Battle.Int(Entry(track, account)["Group"]).ToString();
            return who;
        }

        // An entrant's side in a fight: its seven cards at level 10, its hero at its level.
        JsonObject Side(Track track, Account account, string tag)
        {
            JsonObject entry = Entry(track, account);
            IEnumerable<string> ids = entry["PrizeCardId"].ToString() == ""
                ? entry["CardAll"].ToString().Split('_').Take(7)
                : entry["OtherCardId"].ToString().Split('_').Append(entry["PrizeCardId"].ToString());
            var deck = new Account { Uid = account.Uid };
            deck.State["user"] = account.User.DeepClone();
            deck.State["cards"] = new JsonArray(ids.Select((id, i) => (JsonNode)new JsonObject
            {
                ["UserCardId"] = (i + 1).ToString(), ["CardId"] = id, ["Level"] = 10,
            }).ToArray());
            var cards = new JsonArray(Enumerable.Range(1, ids.Count()).Select(i => (JsonNode)i.ToString()).ToArray());
            return Battle.Fighter(server, deck, tag, new JsonObject { ["Cards"] = cards });
        }

        // A match of the day (b null: a bye): the winner, each side's row with the group it then has.
        Account Match(Track track, Dictionary<Account, JsonArray> day, Account a, Account b, int winGroup, int loseGroup)
        {
            Account winner = a, loser = b;
            string video = "";
            if (b != null)
            {
                Fight fight = Battle.Start(server, Side(track, a, "atk"), Side(track, b, "def"), false);
                ((a.State["replays"] ??= new JsonObject()).AsObject())[fight.Id] = Battle.Answer(fight, fight.Rounds, null);
                video = server.Url + "mapstage.php?do=GetReplay&BattleId=" + fight.Id;
                if (fight.Win != 1)
                {
                    winner = b;
                    loser = a;
                }
                Entry(track, loser)["Group"] = loseGroup;
                Pay(track, winner, Battle.Int(Rules(track)["WinBonus"]));
            }
            Entry(track, winner)["Group"] = winGroup;
            foreach (Account side in new[] { winner, loser }.Where(s => s != null))
            {
                JsonObject row = Who(track, side);
                row.Remove("Uid");
                row["Bonus"] = Battle.Int(Entry(track, side)["Bonus"]);
                row["Video"] = video;
                row["Record"] = new JsonObject { ["win"] = Who(track, winner), ["lose"] = loser == null ? new JsonObject() : Who(track, loser) };
                (day.TryGetValue(side, out JsonArray rows) ? rows : day[side] = new JsonArray()).Add(row);
            }
            return winner;
        }

        // Plays a group down to two; returns them.
        List<Account> Knockout(Track track, Dictionary<Account, JsonArray> day, List<Account> group, int number)
        {
            while (group.Count > 2)
            {
                var next = new List<Account>();
                for (int i = 0; i < group.Count; i += 2)
                    next.Add(Match(track, day, group[i], i + 1 < group.Count ? group[i + 1] : null, number, number));
                group = next;
            }
            return group;
        }

        void Play(Track track)
        {
            var day = new Dictionary<Account, JsonArray>();
            track.Days.Add(day);
            if (track.Days.Count == 1)
            {
                List<Account> order = track.Entrants.OrderBy(_ => dice.Next()).ToList();
                for (int i = 0; i < order.Count; i += 2)
                    Match(track, day, order[i], i + 1 < order.Count ? order[i + 1] : null, i + 1 < order.Count ? 1 : 3, 2);
            }
            else if (track.Days.Count == 2)
            {
                List<Account> Group(bool won) => track.Entrants.Where(a => (Battle.Int(Entry(track, a)["Group"]) != 2) == won).ToList();
                List<Account> winners = Group(true), losers = Group(false);
                track.WinList = Knockout(track, day, winners, 1);
                track.LoseList = Knockout(track, day, losers, 2);
            }
            else
            {
                Account first = Match(track, day, track.WinList[0], track.LoseList[1], 1, 2);
                Account second = Match(track, day, track.WinList[1], track.LoseList[0], 1, 2);
                track.Champion = Match(track, day, first, second, 1, 2);
                Pay(track, track.Champion, Battle.Int(Rules(track)["Bonus"]));
                foreach (Account entrant in track.Entrants.Where(a => Entry(track, a)["PrizeCardId"].ToString() != ""))
                    Cards.AddCard(entrant, Entry(track, entrant)["PrizeCardId"].ToString());
            }
        }

        Track Of(Request req) => tracks.TryGetValue(req.Field("type") ?? "", out Track track) ? track : null;

        server.Handle("melee.php/GetInfo", req =>
        {
            var answer = new JsonObject();
            foreach (var (key, track) in new[] { ("coins", tracks["1"]), ("cash", tracks["2"]) })
            {
                JsonNode rules = Rules(track);
                int phase = Phase(track, req.Account);
                JsonObject last = track.Last == null ? new JsonObject { ["NickName"] = "", ["Avatar"] = "0", ["Sex"] = "0" } : Who(null, track.Last);
                answer[key] = new JsonObject
                {
                    ["isApply"] = phase.ToString(), ["CountDown"] = Math.Max(0, track.Opened + Battle.Int(rules["SignUp"]) - Now),
                    ["EntryFee"] = Battle.Int(rules["EntryFee"]), ["Details"] = rules["Details"].ToString(),
                    ["Winner"] = last["NickName"].DeepClone(), ["Avatar"] = last["Avatar"].DeepClone(), ["Sex"] = last["Sex"].DeepClone(),
                    ["Bonus"] = Battle.Int(rules["Bonus"]),
                };
            }
            return GameServer.Ok(answer);
        });

        JsonObject Drawn(Track track, JsonObject entry) => new JsonObject
        {
            ["CardAll"] = entry["CardAll"].DeepClone(), ["ResetTime"] = entry["ResetTime"].DeepClone(),
            ["ResetPrice"] = Battle.Int(Rules(track)["ResetPrice"]),
        };

        // Takes the price in the track's money; false when the account is short of it.
        bool Take(Track track, Account account, int price)
        {
            string money = track.Type == "1" ? "Coins" : "Cash";
            if (Battle.Int(account.User[money]) < price) return false;
            account.User[money] = (Battle.Int(account.User[money]) - price).ToString();
            return true;
        }

        server.Handle("melee.php/Apply", req =>
        {
            Track track = Of(req);
            if (track == null || Phase(track, req.Account) != 1) return GameServer.Error("Sign-up is closed.");
            if (!Take(track, req.Account, Battle.Int(Rules(track)["EntryFee"])))
                return GameServer.Error(track.Type == "1" ? "You don't have enough coins." : "You don't have enough gems.");
            return GameServer.Ok(Drawn(track, Enter(track, req.Account)));
        });

        server.Handle("melee.php/ResetCardGroupAll", req =>
        {
            Track track = Of(req);
            if (track == null || Phase(track, req.Account) != 2) return GameServer.Error("You can change your cards only before the fights.");
            JsonObject entry = Entry(track, req.Account);
            if (Battle.Int(entry["ResetTime"]) <= 0) return GameServer.Error("You have no redraws left.");
            if (!Take(track, req.Account, Battle.Int(Rules(track)["ResetPrice"])))
                return GameServer.Error(track.Type == "1" ? "You don't have enough coins." : "You don't have enough gems.");
            entry["ResetTime"] = Battle.Int(entry["ResetTime"]) - 1;
            entry["CardAll"] = Draw();
            entry["OtherCardId"] = "";
            entry["PrizeCardId"] = "";
            return GameServer.Ok(Drawn(track, entry));
        });

        server.Handle("melee.php/SetCardGroup", req =>
        {
            Track track = Of(req);
            if (track == null || Phase(track, req.Account) != 2) return GameServer.Error("You can change your cards only before the fights.");
            JsonObject entry = Entry(track, req.Account);
            entry["OtherCardId"] = req.Field("OtherCardId") ?? "";
            entry["PrizeCardId"] = req.Field("PrizeCardId") ?? "";
            return GameServer.Ok(new JsonObject());
        });

        server.Handle("melee.php/GetCardGroup", req =>
        {
            Track track = Of(req);
            server.Accounts.TryGetValue(req.Field("Uid") ?? "", out Account account);
            JsonObject entry = track == null || account == null ? null : Entry(track, account);
            if (entry == null) return GameServer.Error("No such deck.");
            JsonObject answer = Drawn(track, entry);
            answer["OtherCardId"] = entry["OtherCardId"].DeepClone();
            answer["PrizeCardId"] = entry["PrizeCardId"].DeepClone();
            foreach (string field in new[] { "NickName", "Avatar", "Sex", "Level", "HP" })
                answer[field] = account.User[field]?.ToString() ?? "0";
            answer["Cost"] = account.User["LeaderShip"]?.ToString() ?? "0";
            return GameServer.Ok(answer);
        });

        // The days fought so far, as this account sees them: its matches (me), its friends' (friend), day 3's last four.
        server.Handle("melee.php/GetRecord", req =>
        {
            Track track = Of(req);
            var answer = new JsonObject();
            if (track == null) return GameServer.Ok(answer);
            Phase(track, req.Account);
            var friends = (req.Account.State["friends"]?.AsArray() ?? new JsonArray()).Select(f => f["Uid"].ToString()).ToList();
            bool entered = track.Entrants.Contains(req.Account);
            for (int i = 0; i < track.Days.Count; i++)
            {
                Dictionary<Account, JsonArray> day = track.Days[i];
                JsonObject ext;
                if (i == 0)
                {
                    ext = Who(null, req.Account);
                    ext.Remove("Uid");
                    ext["WinNum"] = track.Entrants.Count(a => day[a].Last()["Group"].ToString() == "1");
                    ext["LoseNum"] = track.Entrants.Count(a => day[a].Last()["Group"].ToString() == "2");
                }
                else if (i == 1)
                {
                    ext = new JsonObject
                    {
                        ["WinList"] = new JsonArray(track.WinList.Select(a => (JsonNode)Who(null, a)).ToArray()),
                        ["LoseList"] = new JsonArray(track.LoseList.Select(a => (JsonNode)Who(null, a)).ToArray()),
                    };
                }
                else
                {
                    JsonObject champion = Who(null, track.Champion);
                    champion["Bonus"] = Battle.Int(Entry(track, track.Champion)["Bonus"]);
                    ext = new JsonObject { ["Champion"] = champion };
                    if (entered)
                    {
                        ext["Bonus"] = Battle.Int(Entry(track, req.Account)["Bonus"]);
                        ext["Group"] = Battle.Int(Entry(track, req.Account)["Group"]).ToString();
                    }
                }
                var shown = new JsonObject { ["ExtData"] = ext };
                if (day.TryGetValue(req.Account, out JsonArray mine)) shown["me"] = mine.DeepClone();
                shown["friend"] = new JsonArray(day.Where(d => friends.Contains(d.Key.Uid)).Select(d => d.Value.DeepClone()).ToArray());
                if (i == 2)
                    shown["last4"] = new JsonArray(track.WinList.Concat(track.LoseList).Select(a => day[a].DeepClone()).ToArray());
                answer[(i + 1).ToString()] = shown;
            }
            return GameServer.Ok(answer);
        });
    }
}
