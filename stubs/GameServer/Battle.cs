// Stand-in for the game server's battle engine: a fight worked out from both sides' cards and runes, answered as the
// op list that BattleGround/Action.cs play. Shared by every area that fights (stages, arena, maze, dungeon, boss, …):
//   var fight = Battle.Start(server, Battle.Fighter(server, account), defender, manual);   // the first answer
//   var rounds = Battle.Go(fight, req.Field("stage"), manual);                             // each next one
//   GameServer.Ok(Battle.Answer(fight, rounds, extData))   // {BattleId, AttackPlayer, DefendPlayer, Win, Battle, ExtData}
// Rules: sides take turns (round 1 the attacker's). In its round a side's poisoned cards suffer (1061, 2004), its
// waiting cards wait one less (1011), it draws its next card to waiting (1010) and its ready cards (wait 0) enter the
// field (1030); in a manual fight the attacker's round stops there while one of its cards is ready (Win 0) and goes on
// with the cards the player put in ("stage" UUIDs). Then its runes whose condition holds fire, and each field card
// casts its skills and attacks the foe's card in front of it, or the foe's hero when none (1040, 1061/1060, 1050). A
// hero at 0 HP or a side with no cards left loses; past the last round the attacker does.
// Skills (world "skills", their codes in GameData.cs): a card has Skill, LockSkill1 from level 5, LockSkill2 from level
// 10 and its SkillNew; a rune the skill of its level (LockSkill1…5), SkillTimes times a fight, then it goes off (1090).
// A skill shows as op AffectType from its caster, then its effects: 1061/1060 HP, 1050 death, 1062 attack, 1012 wait,
// 2003 freeze (misses its next attack), 2004 poison, 1071 back to waiting.
using System.Text.Json.Nodes;

namespace StandInServers;

public class Fight
{
    public string Id;
    public JsonObject Attacker;
    public JsonObject Defender;
    public int Win;
    public JsonArray Rounds = new JsonArray();
    internal Battle.Side Atk;
    internal Battle.Side Def;
    internal int Round;
    internal bool Stopped;
    internal Random Dice;
}

public static class Battle
{
    const int MaxRounds = 60;
    static readonly Dictionary<string, Fight> s_fights = new Dictionary<string, Fight>();
    static int s_next;

    internal class Unit
    {
        public JsonNode Card;
        public string Uuid;
        public int Atk, Hp, HpMax, Wait, Frozen, Poison, PoisonRounds;
        public List<JsonNode> Skills = new List<JsonNode>();
    }

    internal class Rune
    {
        public string Uuid;
        public JsonNode Skill;
        public int Times;
    }

    internal class Side
    {
        public string Tag;
        public int Hp, HpMax, Died, Parry;
        public Queue<Unit> Deck = new Queue<Unit>();
        public List<Unit> Waiting = new List<Unit>();
        public List<Unit> Field = new List<Unit>();
        public List<Rune> Runes = new List<Rune>();
        public bool Out => Deck.Count == 0 && Waiting.Count == 0 && Field.Count == 0;
    }

    public static int Int(JsonNode node) => node == null ? 0 : int.Parse(node.ToString());

    public static JsonNode Find(JsonNode list, string key, string id) =>
        list?.AsArray().FirstOrDefault(item => item[key]?.ToString() == id);

    // The hero's HP at a level (world "userLevels").
    public static int HeroHP(GameServer server, int level) =>
        Int(server.World["userLevels"].AsArray().Last(l => Int(l["Level"]) <= Math.Max(level, 1))["HP"]);

    // An account's side ("atk" or "def"): its user and a deck of State "decks", its default one (User "DefaultGroupId")
    // unless given.
    public static JsonObject Fighter(GameServer server, Account account, string tag = "atk", JsonNode deck = null)
    {
        deck ??= Find(account.State["decks"], "GroupId", account.User["DefaultGroupId"]?.ToString());
        var cards = new List<JsonNode>();
        var runes = new List<JsonNode>();
        foreach (JsonNode id in deck?["Cards"]?.AsArray() ?? new JsonArray())
            cards.Add(Find(account.State["cards"], "UserCardId", id.ToString()));
        foreach (JsonNode id in deck?["Runes"]?.AsArray() ?? new JsonArray())
            runes.Add(Find(account.State["runes"], "UserRuneId", id.ToString()));
        JsonObject user = account.User;
        return Player(server, tag, account.Uid, (string)user["NickName"], user["Avatar"]?.ToString() ?? "0",
            user["Sex"]?.ToString() ?? "0", Int(user["Level"]), Int(user["HP"]), cards.Where(c => c != null), runes.Where(r => r != null));
    }

    // A side of the server's own: cards and runes as "id_level" lists (a stage level's CardList, RuneList).
    public static JsonObject Npc(GameServer server, string name, string avatar, int level, string cardList, string runeList)
    {
        static IEnumerable<string[]> Parse(string list) =>
            (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => s.Split('_'));
        var cards = Parse(cardList).Select(p => (JsonNode)new JsonObject
        {
            ["UserCardId"] = "0", ["CardId"] = p[0], ["Level"] = p.Length > 1 ? p[1] : "0",
        });
        var runes = Parse(runeList).Select(p => (JsonNode)new JsonObject
        {
            ["UserRuneId"] = "0", ["RuneId"] = p[0], ["Level"] = p.Length > 1 ? p[1] : "0",
        });
        return Player(server, "def", "0", name, avatar, "0", level, HeroHP(server, level), cards.ToList(), runes.ToList());
    }

    // The AttackPlayer/DefendPlayer object: owned cards (UserCardId, CardId, Level, …) get their stats at their level.
    static JsonObject Player(GameServer server, string tag, string uid, string name, string avatar, string sex, int level,
        int hp, IEnumerable<JsonNode> cards, IEnumerable<JsonNode> runes)
    {
        var cardList = new JsonArray();
        foreach (JsonNode card in cards)
        {
            JsonNode info = Find(server.World["cards"], "CardId", card["CardId"].ToString());
            int n = Int(card["Level"]);
            cardList.Add(new JsonObject
            {
                ["UUID"] = tag + "_" + (cardList.Count + 1), ["CardId"] = card["CardId"].ToString(),
                ["UserCardId"] = card["UserCardId"].ToString(), ["Level"] = n,
                ["Attack"] = Int(info["AttackArray"][n]), ["HP"] = Int(info["HpArray"][n]), ["Wait"] = Int(info["Wait"]),
                ["Evolution"] = Int(card["Evolution"]), ["WashTime"] = Int(card["WashTime"]),
                ["SkillNew"] = card["SkillNew"]?.ToString() ?? "",
            });
        }
        var runeList = new JsonArray();
        foreach (JsonNode rune in runes)
        {
            runeList.Add(new JsonObject
            {
                ["UUID"] = tag + "_rune_" + (runeList.Count + 1), ["RuneId"] = rune["RuneId"].ToString(),
                ["UserRuneId"] = rune["UserRuneId"].ToString(), ["Level"] = Int(rune["Level"]),
            });
        }
        return new JsonObject
        {
            ["Uid"] = uid, ["NickName"] = name, ["Avatar"] = avatar, ["Sex"] = sex, ["Level"] = level, ["HP"] = hp,
            ["Cards"] = cardList, ["Runes"] = runeList,
        };
    }

    public static Fight Get(string id)
    {
        lock (s_fights)
            return id != null && s_fights.TryGetValue(id, out Fight fight) ? fight : null;
    }

    // A new fight; its first answer's rounds are fight.Rounds.
    public static Fight Start(GameServer server, JsonObject attacker, JsonObject defender, bool manual)
    {
        var fight = new Fight { Attacker = attacker, Defender = defender };
        lock (s_fights)
        {
            fight.Id = (++s_next).ToString();
            s_fights[fight.Id] = fight;
        }
        fight.Dice = new Random(s_next);
        fight.Atk = Load(server, "atk", attacker);
        fight.Def = Load(server, "def", defender);
        Go(fight, null, manual);
        return fight;
    }

    static Side Load(GameServer server, string tag, JsonObject fighter)
    {
        var side = new Side { Tag = tag, Hp = Int(fighter["HP"]), HpMax = Int(fighter["HP"]) };
        foreach (JsonNode card in fighter["Cards"].AsArray())
        {
            var unit = new Unit { Card = card, Uuid = (string)card["UUID"] };
            Reset(unit);
            JsonNode info = Find(server.World["cards"], "CardId", card["CardId"].ToString());
            int level = Int(card["Level"]);
            string skills = info["Skill"] + "_" + (level >= 5 ? info["LockSkill1"] : "") + "_" + (level >= 10 ? info["LockSkill2"] : "") + "_" + card["SkillNew"];
            foreach (string id in skills.Split('_', StringSplitOptions.RemoveEmptyEntries))
                if (Find(server.World["skills"], "SkillId", id) is JsonNode skill) unit.Skills.Add(skill);
            side.Deck.Enqueue(unit);
        }
        foreach (JsonNode rune in fighter["Runes"].AsArray())
        {
            JsonNode info = Find(server.World["runes"], "RuneId", rune["RuneId"].ToString());
            JsonNode skill = Find(server.World["skills"], "SkillId", info["LockSkill" + (Int(rune["Level"]) + 1)]?.ToString());
            if (skill != null) side.Runes.Add(new Rune { Uuid = (string)rune["UUID"], Skill = skill, Times = Int(info["SkillTimes"]) });
        }
        return side;
    }

    static void Reset(Unit unit)
    {
        unit.Atk = Int(unit.Card["Attack"]);
        unit.Hp = unit.HpMax = Int(unit.Card["HP"]);
        unit.Wait = Int(unit.Card["Wait"]);
        unit.Frozen = unit.Poison = unit.PoisonRounds = 0;
    }

    // Plays on until the fight ends or, manual, the attacker has a ready card; stage: the UUIDs the player put in.
    public static JsonArray Go(Fight fight, string stage, bool manual)
    {
        var rounds = new JsonArray();
        if (fight.Win != 0) return rounds;
        JsonArray ops;
        if (fight.Stopped)
        {
            fight.Stopped = false;
            ops = NewRound(fight, rounds);
            foreach (string uuid in (stage ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                Unit unit = fight.Atk.Waiting.Find(u => u.Uuid == uuid && u.Wait == 0);
                if (unit != null) Enter(fight, fight.Atk, fight.Def, unit, ops);
            }
            Act(fight, fight.Atk, fight.Def, ops, !manual);
        }
        while (fight.Win == 0)
        {
            if (++fight.Round > MaxRounds)
            {
                fight.Win = 2;
                break;
            }
            bool attacker = fight.Round % 2 == 1;
            Side side = attacker ? fight.Atk : fight.Def, foe = attacker ? fight.Def : fight.Atk;
            ops = NewRound(fight, rounds);
            side.Parry = 0;
            foreach (Unit unit in side.Field.Where(u => u.PoisonRounds > 0).ToList())
            {
                Damage(fight, foe, side, unit, unit.Poison, ops);
                if (--unit.PoisonRounds == 0 && side.Field.Contains(unit)) ops.Add(Op(2004, unit.Uuid, 0));
            }
            if (side.Waiting.Any(u => u.Wait > 0))
            {
                side.Waiting.ForEach(u => u.Wait = Math.Max(0, u.Wait - 1));
                ops.Add(Op(1011, side.Tag, -1));
            }
            if (side.Deck.Count > 0)
            {
                Unit drawn = side.Deck.Dequeue();
                side.Waiting.Add(drawn);
                ops.Add(Op(1010, drawn.Uuid));
            }
            if (attacker && manual && fight.Win == 0 && side.Waiting.Any(u => u.Wait == 0))
            {
                fight.Stopped = true;
                break;
            }
            Act(fight, side, foe, ops, true);
        }
        foreach (JsonNode round in rounds)
            fight.Rounds.Add(round.DeepClone());
        if (fight.Win != 0)
            lock (s_fights)
                s_fights.Remove(fight.Id);
        return rounds;
    }

    static JsonArray NewRound(Fight fight, JsonArray rounds)
    {
        var ops = new JsonArray();
        rounds.Add(new JsonObject { ["Round"] = fight.Round, ["isAttack"] = fight.Round % 2 == 1, ["Opps"] = ops });
        return ops;
    }

    static JsonObject Op(int op, string uuid, int value = 0, string target = null)
    {
        var o = new JsonObject { ["Opp"] = op, ["UUID"] = uuid, ["Value"] = value };
        if (target != null) o["Target"] = target;
        return o;
    }

    static IEnumerable<JsonNode> Skills(Unit unit, int lanchType) => unit.Skills.Where(s => Int(s["LanchType"]) == lanchType);

    static void Enter(Fight fight, Side side, Side foe, Unit unit, JsonArray ops)
    {
        side.Waiting.Remove(unit);
        side.Field.Add(unit);
        ops.Add(Op(1030, unit.Uuid));
        foreach (JsonNode skill in Skills(unit, 1))
            Cast(fight, side, foe, unit.Uuid, skill, ops);
    }

    // The rest of a side's round: ready cards in (enterAll), runes, skills and attacks, then who has lost.
    static void Act(Fight fight, Side side, Side foe, JsonArray ops, bool enterAll)
    {
        if (enterAll)
            foreach (Unit unit in side.Waiting.Where(u => u.Wait == 0).ToList())
                Enter(fight, side, foe, unit, ops);
        foreach (Rune rune in side.Runes.Where(r => r.Times > 0 && Holds(fight, side, foe, r.Skill)))
        {
            if (fight.Win != 0 || !Cast(fight, side, foe, rune.Uuid, rune.Skill, ops)) continue;
            if (--rune.Times == 0) ops.Add(Op(1090, rune.Uuid));
        }
        foreach (Unit unit in side.Field.ToList())
        {
            if (fight.Win != 0 || !side.Field.Contains(unit)) continue;
            if (unit.Frozen != 0)
            {
                ops.Add(Op(unit.Frozen, unit.Uuid, 0));
                unit.Frozen = 0;
                continue;
            }
            foreach (JsonNode skill in Skills(unit, 2))
                if (fight.Win == 0 && side.Field.Contains(unit)) Cast(fight, side, foe, unit.Uuid, skill, ops);
            if (fight.Win != 0 || !side.Field.Contains(unit)) continue;
            int i = side.Field.IndexOf(unit);
            Unit target = i < foe.Field.Count ? foe.Field[i] : null;
            ops.Add(Op(1040, unit.Uuid, unit.Atk, target?.Uuid ?? foe.Tag));
            if (target == null)
            {
                Hero(fight, side, foe, -unit.Atk, ops);
                continue;
            }
            int parry = foe.Parry + Skills(target, 3).Where(s => Int(s["AffectType"]) == 9).Sum(s => Int(s["AffectValue"]));
            Damage(fight, side, foe, target, Math.Max(0, unit.Atk - parry), ops);
            foreach (JsonNode skill in Skills(target, 3).Where(s => Int(s["AffectType"]) == 8))
                if (foe.Field.Contains(target) && side.Field.Contains(unit))
                {
                    ops.Add(Op(8, target.Uuid, Int(skill["AffectValue"]), unit.Uuid));
                    Damage(fight, foe, side, unit, Int(skill["AffectValue"]), ops);
                }
        }
        if (ops.Any(o => Int(o["Opp"]) == 1050)) ops.Add(Op(1020, null));
        if (fight.Win == 0 && (foe.Out || side.Out)) fight.Win = (foe.Out ? foe : side) == fight.Def ? 1 : 2;
    }

    static bool Holds(Fight fight, Side side, Side foe, JsonNode skill)
    {
        int value = Int(skill["LanchConditionValue"]);
        switch (Int(skill["LanchCondition"]))
        {
            case 1: return side.Hp * 100 < side.HpMax * value;
            case 2: return fight.Round >= value;
            case 3: return side.Died >= value;
            case 4: return side.Field.Count >= value;
            case 5: return foe.Field.Count >= value;
            default: return true;
        }
    }

    // A hero's HP changes by value; at 0 its side has lost.
    static void Hero(Fight fight, Side side, Side foe, int value, JsonArray ops)
    {
        value = Math.Min(value, foe.HpMax - foe.Hp);
        foe.Hp += value;
        ops.Add(Op(1060, foe.Tag, value));
        if (foe.Hp <= 0) fight.Win = foe == fight.Def ? 1 : 2;
    }

    // A card of foe takes damage from side (a heal when negative); at 0 HP it dies and may come back to waiting.
    static void Damage(Fight fight, Side side, Side foe, Unit target, int damage, JsonArray ops)
    {
        damage = Math.Max(damage, target.Hp - target.HpMax);
        target.Hp -= damage;
        ops.Add(Op(1061, target.Uuid, -damage));
        if (target.Hp > 0) return;
        foe.Field.Remove(target);
        foe.Died++;
        ops.Add(Op(1050, target.Uuid));
        foreach (JsonNode skill in Skills(target, 4))
            if (fight.Dice.Next(100) < Int(skill["AffectValue"]))
            {
                Reset(target);
                foe.Waiting.Add(target);
                ops.Add(Op(Int(skill["AffectType"]), target.Uuid, Int(skill["AffectValue"])));
                ops.Add(Op(1071, target.Uuid));
                break;
            }
    }

    // A skill of side (caster: a card's or rune's UUID) takes effect; false when it found nothing to act on.
    static bool Cast(Fight fight, Side side, Side foe, string caster, JsonNode skill, JsonArray ops)
    {
        int type = Int(skill["AffectType"]), value = Int(skill["AffectValue"]), value2 = Int(skill["AffectValue2"]);
        List<Unit> targets;
        switch (type)
        {
            case 1: targets = foe.Field.Take(Math.Max(value2, 1)).ToList(); break;
            case 2: case 10: targets = type == 2 ? foe.Field.ToList() : foe.Field.Take(1).ToList(); break;
            case 3: targets = side.Field.Where(u => u.Hp < u.HpMax).OrderBy(u => u.Hp - u.HpMax).Take(1).ToList(); break;
            case 4: targets = side.Field.Where(u => u.Hp < u.HpMax).ToList(); break;
            case 5: case 9: targets = side.Field.ToList(); break;
            case 11: targets = foe.Waiting.Take(value2).ToList(); break;
            case 6: case 7: targets = new List<Unit>(); break;
            default: return false;
        }
        if (targets.Count == 0 && type != 6 && !(type == 7 && side.Hp < side.HpMax)) return false;
        ops.Add(Op(type, caster, value, targets.Count > 0 ? targets[0].Uuid : (type == 6 ? foe : side).Tag));
        if (type == 6) Hero(fight, side, foe, -value, ops);
        if (type == 7) Hero(fight, foe, side, value, ops);
        if (type == 9) side.Parry = value;
        foreach (Unit unit in targets)
        {
            if (type == 1 || type == 2 || type == 10)
            {
                if (type == 10)
                {
                    unit.Poison = value;
                    unit.PoisonRounds = value2;
                    ops.Add(Op(2004, unit.Uuid, 1));
                    continue;
                }
                Damage(fight, side, foe, unit, value, ops);
                if (type == 2 && foe.Field.Contains(unit) && fight.Dice.Next(100) < value2)
                {
                    unit.Frozen = 2003;
                    ops.Add(Op(2003, unit.Uuid, 1));
                }
            }
            else if (type == 3 || type == 4)
            {
                Damage(fight, foe, side, unit, -value, ops);
            }
            else if (type == 5)
            {
                unit.Atk += value;
                ops.Add(Op(1062, unit.Uuid, value));
            }
            else if (type == 11)
            {
                unit.Wait += value;
                ops.Add(Op(1012, unit.Uuid, value));
            }
        }
        return true;
    }

    // Grants a bonus ("Coins_n", "Ticket_n", "Exp_n", "Card_id", "Rune_id"); exp raises the level (HP, PrevExp,
    // NextExp) by world "userLevels" (the exp each level starts at). The user's numbers stay strings, as areas read them.
    public static void Grant(GameServer server, Account account, string bonus)
    {
        string[] part = bonus.Split('_');
        JsonObject user = account.User;
        switch (part[0])
        {
            case "Coins":
            case "Ticket":
                user[part[0]] = (Int(user[part[0]]) + int.Parse(part[1])).ToString();
                break;
            case "Exp":
                JsonArray levels = server.World["userLevels"].AsArray();
                user["Exp"] = (Int(user["Exp"]) + int.Parse(part[1])).ToString();
                JsonNode next;
                while ((next = Find(levels, "Level", (Int(user["Level"]) + 1).ToString())) != null && Int(user["Exp"]) >= Int(next["Exp"]))
                {
                    user["Level"] = next["Level"].ToString();
                    user["HP"] = next["HP"].ToString();
                }
                user["PrevExp"] = Find(levels, "Level", user["Level"].ToString())["Exp"].ToString();
                user["NextExp"] = next == null ? "MAX" : next["Exp"].ToString();
                break;
            case "Card":
                Cards.AddCard(account, part[1]);
                break;
            case "Rune":
                Cards.AddRune(account, part[1]);
                break;
        }
    }

    // The answer all fights share; extData: the area's own (ExtData).
    public static JsonObject Answer(Fight fight, JsonArray rounds, JsonNode extData) => new JsonObject
    {
        ["BattleId"] = fight.Id, ["AttackPlayer"] = fight.Attacker.DeepClone(), ["DefendPlayer"] = fight.Defender.DeepClone(),
        ["Win"] = fight.Win, ["Battle"] = rounds.DeepClone(), ["ExtData"] = extData ?? new JsonObject(),
    };
}
