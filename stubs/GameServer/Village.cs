// The village commands of the game server stand-in: buying, upgrading and boosting buildings, clearing obstacles, the
// barracks' training queues, the research lab's researches, and finishing now or cancelling constructions and clearings.
// Each one changes the player's game state and answers in the shape the client's CMDCheck reads, with the costs and
// times of the game's CSV tables (data/cvs1 beside the program). The game time of a player is the server time sent with
// the last game state it loaded plus the time passed since; what finished by then (upgrades, clearings, researches,
// trained units, brewed mana) is settled into the game state before each command.
using System.Diagnostics;
using System.Globalization;
using System.Text.Json.Nodes;
using GarnoVik.Game;

partial class GameServer
{
    static readonly Dictionary<string, List<Dictionary<string, string>>> tables = new Dictionary<string, List<Dictionary<string, string>>>();
    readonly Dictionary<string, KeyValuePair<long, Stopwatch>> clocks = new Dictionary<string, KeyValuePair<long, Stopwatch>>();

    static List<Dictionary<string, string>> table(string name)
    {
        List<Dictionary<string, string>> rows;
        if (tables.TryGetValue(name, out rows)) return rows;
        rows = new List<Dictionary<string, string>>();
        string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "data", "cvs1", name + ".csv"));
        string[] header = lines[0].Split(',');
        foreach (string line in lines.Skip(1))
        {
            string[] cells = line.Split(',');
            Dictionary<string, string> row = new Dictionary<string, string>();
            for (int i = 0; i < header.Length && i < cells.Length; i++) row[header[i]] = cells[i];
            rows.Add(row);
        }
        return tables[name] = rows;
    }

    //The row of the table for the TID at the level: the level-th row of that TID.
    static Dictionary<string, string> model(string tableName, int tid, int level)
    {
        string name = ((TID)tid).ToString();
        return table(tableName).Where(r => r["TID"] == name).Skip(Math.Max(level, 1) - 1).FirstOrDefault();
    }

    static int col(Dictionary<string, string> row, string column)
    {
        string text;
        double value;
        return row != null && row.TryGetValue(column, out text) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (int)value : 0;
    }

    static int seconds(Dictionary<string, string> row, string prefix)
    {
        return col(row, prefix + "D") * 86400 + col(row, prefix + "H") * 3600 + col(row, prefix + "M") * 60 + col(row, prefix + "S");
    }

    static float global(string name)
    {
        return col(table("GlobalsModel").First(r => r["Name"] == name), "NumberValue");
    }

    //The gems the time costs, as GlobalsModel.getGemsForTime counts them.
    static int gemsForTime(float time)
    {
        float[] steps = { 60, 3600, 86400, 604800 };
        string[] costs = { "SPEED_UP_DIAMOND_COST_1_MIN", "SPEED_UP_DIAMOND_COST_1_HOUR", "SPEED_UP_DIAMOND_COST_24_HOURS", "SPEED_UP_DIAMOND_COST_1_WEEK" };
        if (time <= steps[0]) return 1;
        int i = time <= steps[1] ? 0 : time <= steps[2] ? 1 : 2;
        float m = (global(costs[i + 1]) - global(costs[i])) / (steps[i + 1] - steps[i]);
        return (int)Math.Round(m * (time - steps[i]) + global(costs[i]));
    }

    //The gems the amount of a resource costs, as GlobalsModel.getGemsForResource counts them.
    static int gemsForResource(int amount)
    {
        int length = Math.Min(amount.ToString().Length, 7);
        if (length <= 2) return 1;
        float second = (float)Math.Pow(10, length), first = (float)Math.Pow(10, length - 1);
        float start = global("RESOURCE_DIAMOND_COST_" + first), final = global("RESOURCE_DIAMOND_COST_" + second);
        return (int)Math.Round((final - start) / (second - first) * (amount - first) + start);
    }

    //The player loads a game state sent with the server time now: its game time runs from there.
    long startClock(string uid)
    {
        long sent = now();
        clocks[uid ?? ""] = new KeyValuePair<long, Stopwatch>(sent, Stopwatch.StartNew());
        return sent;
    }

    double clock(string uid)
    {
        KeyValuePair<long, Stopwatch> start;
        return clocks.TryGetValue(uid ?? "", out start) ? start.Key + start.Value.Elapsed.TotalSeconds : now();
    }

    static string resourceKey(string resource)
    {
        switch (resource.ToLowerInvariant())
        {
            case "gold": return "g";
            case "food": return "f";
            case "gems": return "ge";
            case "mana": return "ma";
        }
        return null;
    }

    static void give(JsonObject gs, string resource, int amount)
    {
        string key = resourceKey(resource);
        if (key != null) gs["pi"][key] = (num(gs["pi"][key]) + amount).ToString();
    }

    //Pays the cost as the client does: the resource missing is bought with gems first.
    static void pay(JsonObject gs, string resource, int cost)
    {
        string key = resourceKey(resource);
        if (key == null) return;
        int missing = cost - num(gs["pi"][key]);
        if (missing > 0 && key != "ge")
        {
            give(gs, "Gems", -gemsForResource(missing));
            give(gs, resource, missing);
        }
        give(gs, resource, -cost);
    }

    static JsonObject resources(JsonObject gs)
    {
        JsonObject r = new JsonObject();
        foreach (string key in new[] { "g", "f", "ge", "ma" }) r[key] = str(gs["pi"][key]) ?? "0";
        return r;
    }

    static JsonArray array(JsonNode parent, string key)
    {
        if (!(parent[key] is JsonArray)) parent[key] = new JsonArray();
        return parent[key].AsArray();
    }

    static JsonNode find(JsonArray list, string id)
    {
        return list.FirstOrDefault(n => str(n["i"]) == id);
    }

    static int researchLevel(JsonObject gs, int tid)
    {
        JsonNode research = array(gs, "ri").FirstOrDefault(r => num(r["t"]) == tid);
        return research == null ? 1 : num(research["l"]);
    }

    static Dictionary<string, string> unitModel(JsonNode unit)
    {
        return model("UnitModel", num(unit["t"]), num(unit["l"]));
    }

    static int campRoom(JsonObject gs)
    {
        int room = 0;
        foreach (JsonNode b in array(gs["bm"], "b"))
            if (num(b["t"]) == (int)TID.TID_BUILDING_ARMY_CAMP && num(b["l"]) > 0) room += col(model("BuildingModel", num(b["t"]), num(b["l"])), "HousingSpace");
        foreach (JsonNode unit in array(gs, "au")) room -= col(unitModel(unit), "HousingSpace");
        return room;
    }

    //The first unit of the queue joins the army; the next one starts at startSec.
    static void trainFirst(JsonObject gs, JsonNode queue, double startSec)
    {
        JsonArray units = array(queue, "q");
        JsonNode unit = units[0];
        units.RemoveAt(0);
        array(gs, "au").Add(unit.DeepClone());
        if (units.Count == 0)
        {
            array(gs["pq"], "aq").Remove(queue);
            return;
        }
        queue["ct"] = ((long)Math.Floor(startSec + col(unitModel(units[0]), "TrainingTime"))).ToString();
    }

    //What finished by the player's game time: upgrades and creations, clearings, trained units, brewed mana.
    // A queue trains its units kind after kind, in the order the kinds joined it, as the client's production does.
    void settle(JsonObject gs, double time)
    {
        produce(gs, time);
        foreach (JsonNode b in array(gs["bm"], "b"))
            if (num(b["ct"]) > 0 && num(b["ct"]) <= time)
            {
                b["l"] = (num(b["l"]) + 1).ToString();
                b["ct"] = "0";
            }
        foreach (JsonNode t in array(gs["bm"], "t"))
            if (num(t["ct"]) > 0 && num(t["ct"]) <= time)
            {
                t["l"] = (num(t["l"]) + 1).ToString();
                t["ct"] = "0";
            }
        JsonArray obstacles = array(gs["bm"], "e");
        foreach (JsonNode e in obstacles.Where(e => num(e["ct"]) > 0 && num(e["ct"]) <= time).ToList()) obstacles.Remove(e);
        foreach (JsonNode research in array(gs, "rq").Where(r => num(r["ct"]) <= time).ToList()) endResearch(gs, research);
        if (gs["pq"] == null) gs["pq"] = new JsonObject();
        foreach (JsonNode queue in array(gs["pq"], "aq"))
        {
            List<JsonNode> units = array(queue, "q").ToList();
            List<string> kinds = units.Select(u => str(u["t"]) + "/" + str(u["l"])).Distinct().ToList();
            queue["q"] = new JsonArray(units.OrderBy(u => kinds.IndexOf(str(u["t"]) + "/" + str(u["l"]))).Select(u => u.DeepClone()).ToArray());
        }
        foreach (JsonNode queue in array(gs["pq"], "aq").ToList())
            while (gs["pq"]["aq"].AsArray().Contains(queue) && num(queue["ct"]) <= time && col(unitModel(queue["q"][0]), "HousingSpace") <= campRoom(gs))
                trainFirst(gs, queue, num(queue["ct"]));
        JsonNode mana = gs["pq"]["rq"];
        JsonNode spellHouse = mana == null ? null : find(array(gs["bm"], "b"), str(mana["i"]));
        while (spellHouse != null && num(mana["n"]) > 0 && num(mana["ct"]) <= time)
        {
            give(gs, "Mana", 1);
            mana["n"] = (num(mana["n"]) - 1).ToString();
            mana["ct"] = (num(mana["ct"]) + col(model("BuildingModel", num(spellHouse["t"]), num(spellHouse["l"])), "ManaTrainingTime")).ToString();
        }
        if (mana != null && num(mana["n"]) == 0) gs["pq"].AsObject().Remove("rq");
    }

    //The village commands: the reply, or null for a command that is not one of them.
    string villageCommand(CMD cmd, string uid, string[] args)
    {
        JsonObject gs;
        switch (cmd)
        {
            case CMD.BuyBuilding:
            case CMD.UpgradeBuilding:
            case CMD.BoostBuilding:
            case CMD.ClearObstacle:
            case CMD.TrainUnit:
            case CMD.CancelUnitProduction:
            case CMD.FinishNowTrainUnit:
            case CMD.UpgradeUnit:
            case CMD.UpgradeSpell:
            case CMD.FinishNowUpgradeUnit:
            case CMD.FinishNowUpgradeSpell:
            case CMD.FinishNowBuilding:
            case CMD.CancelConstruction:
            case CMD.FinishNowClearing:
            case CMD.CancelClearing:
                if (!players.TryGetValue(uid ?? "", out gs)) return "{}";
                break;
            default:
                return null;
        }
        double time = clock(uid);
        settle(gs, time);
        switch (cmd)
        {
            case CMD.BuyBuilding: return buyBuilding(gs, time, int.Parse(args[0]), args[1], args[2]);
            case CMD.UpgradeBuilding: return upgradeBuilding(gs, time, args[0]);
            case CMD.BoostBuilding: return new JsonObject { ["i"] = args[0], ["b"] = find(array(gs["bm"], "b"), args[0])?.DeepClone() }.ToJsonString();
            case CMD.ClearObstacle: return clearObstacle(gs, time, args[0]);
            case CMD.TrainUnit: return trainUnit(gs, time, args[0], int.Parse(args[1]));
            case CMD.CancelUnitProduction: return cancelUnits(gs, time, args[0], int.Parse(args[1]), int.Parse(args[2]));
            case CMD.UpgradeUnit: return research(gs, time, "UnitModel", args[0], int.Parse(args[1]));
            case CMD.UpgradeSpell: return research(gs, time, "SpellModel", args[0], int.Parse(args[1]));
            case CMD.FinishNowUpgradeUnit:
            case CMD.FinishNowUpgradeSpell: return finishNowResearch(gs, time, args[0]);
            case CMD.FinishNowBuilding: return finishNowBuilding(gs, time, args[0]);
            case CMD.CancelConstruction: return cancelConstruction(gs, time, args[0]);
            case CMD.FinishNowClearing: return finishNowClearing(gs, time, args[0]);
            case CMD.CancelClearing: return cancelClearing(gs, args[0]);
            default: return finishNowTraining(gs, time, args[0]);
        }
    }

    //A new building at level 1, paid, with an id of the server's; it is created until its build time is over.
    // A defense army gets its squad of the level's size.
    string buyBuilding(JsonObject gs, double time, int tid, string x, string y)
    {
        Dictionary<string, string> level1 = model("BuildingModel", tid, 1);
        pay(gs, level1["BuildResource"], col(level1, "BuildCost"));
        int buildSec = seconds(level1, "BuildTime");
        JsonObject building = new JsonObject
        {
            ["i"] = (nextEntityID++).ToString(), ["t"] = tid.ToString(), ["l"] = buildSec > 0 ? "0" : "1",
            ["x"] = x, ["y"] = y, ["u"] = "0", ["ct"] = buildSec > 0 ? ((long)Math.Floor(time + buildSec)).ToString() : "0",
        };
        array(gs["bm"], "b").Add(building);
        JsonObject reply = new JsonObject { ["b"] = building.DeepClone(), ["r"] = resources(gs) };
        if (tid == (int)TID.TID_BUILDING_DEFENSE_ARMY)
        {
            string unit = level1["DefaultUnit"];
            JsonArray unitIDs = new JsonArray();
            for (int i = col(table("DefenseArmyLevelModel").First(r => r["Name"] == "1"), unit); i > 0; i--) unitIDs.Add((nextEntityID++).ToString());
            JsonObject army = new JsonObject { ["i"] = str(building["i"]), ["t"] = ((int)Enum.Parse<TID>(table("UnitModel").First(r => r["Name"] == unit)["TID"])).ToString(), ["is"] = unitIDs };
            array(gs["bm"], "du").Add(army);
            reply["du"] = army.DeepClone();
        }
        return reply.ToJsonString();
    }

    //The building upgrades to its next level, paid, until its build time is over (a wall at once); a research
    // running in the research lab waits for the upgrade.
    string upgradeBuilding(JsonObject gs, double time, string id)
    {
        JsonNode trap = find(array(gs["bm"], "t"), id);
        if (trap != null) return upgradeTrap(gs, time, trap);
        JsonNode building = find(array(gs["bm"], "b"), id);
        if (building == null) return "{}";
        Dictionary<string, string> next = model("BuildingModel", num(building["t"]), num(building["l"]) + 1);
        pay(gs, next["BuildResource"], col(next, "BuildCost"));
        int buildSec = seconds(next, "BuildTime");
        if (buildSec > 0) building["ct"] = ((long)Math.Floor(time + buildSec)).ToString();
        else building["l"] = (num(building["l"]) + 1).ToString();

        JsonObject reply = new JsonObject { ["b"] = building.DeepClone(), ["r"] = resources(gs) };
        JsonNode research = find(array(gs, "rq"), id);
        if (research != null)
        {
            research["ct"] = (num(research["ct"]) + buildSec).ToString();
            reply["ct"] = str(research["ct"]);
        }
        reply["rq"] = array(gs, "rq").DeepClone();
        JsonNode army = find(array(gs["bm"], "du"), id);
        if (army != null) reply["du"] = army.DeepClone();
        addArmyQueue(gs, time, id, reply);
        return reply.ToJsonString();
    }

    //The building (or trap) stands on the cell x, y: the reply holds it, as CMDCheck.MoveBuilding reads it.
    static string moveBuilding(JsonObject gs, string[] args)
    {
        JsonNode building = find(array(gs["bm"], "b"), args[0]) ?? find(array(gs["bm"], "t"), args[0]);
        if (building == null) return "{}";
        building["x"] = args[1];
        building["y"] = args[2];
        return new JsonObject { ["b"] = building.DeepClone() }.ToJsonString();
    }

    //The trap upgrades to its next level, paid, until its build time is over.
    string upgradeTrap(JsonObject gs, double time, JsonNode trap)
    {
        Dictionary<string, string> next = model("TrapModel", num(trap["t"]), num(trap["l"]) + 1);
        pay(gs, next["BuildResource"], col(next, "BuildCost"));
        trap["ct"] = ((long)Math.Floor(time + seconds(next, "BuildTime"))).ToString();
        return new JsonObject { ["b"] = trap.DeepClone(), ["r"] = resources(gs) }.ToJsonString();
    }

    //The obstacle is cleared, paid, until its clear time is over.
    string clearObstacle(JsonObject gs, double time, string id)
    {
        JsonNode obstacle = find(array(gs["bm"], "e"), id);
        if (obstacle == null) return "{}";
        Dictionary<string, string> env = model("EnvironmentModel", num(obstacle["t"]), 1);
        pay(gs, env["ClearResource"], col(env, "ClearCost"));
        obstacle["ct"] = ((long)Math.Floor(time + seconds(env, "ClearTime") - 1)).ToString();
        JsonObject reply = resources(gs);
        reply["i"] = id;
        reply["e"] = obstacle.DeepClone();
        return reply.ToJsonString();
    }

    //The queues of the army, and the units of the building's queue: its queue is first "aq" entry.
    void addArmyQueue(JsonObject gs, double time, string id, JsonObject reply)
    {
        JsonArray queues = new JsonArray();
        foreach (JsonNode queue in array(gs["pq"], "aq"))
        {
            JsonNode sent = queue.DeepClone();
            sent["tl"] = Math.Max(0, (int)(num(queue["ct"]) - time)).ToString();
            queues.Add(sent);
        }
        reply["aq"] = queues;
        JsonNode own = find(array(gs["pq"], "aq"), id);
        reply["q"] = own == null ? new JsonArray() : own["q"].DeepClone();
    }

    //A unit at the level researched joins the barrack's queue, paid: after the units of its kind, else last.
    string trainUnit(JsonObject gs, double time, string id, int tid)
    {
        int level = researchLevel(gs, tid);
        Dictionary<string, string> unit = model("UnitModel", tid, level);
        pay(gs, unit["TrainingResource"], col(unit, "TrainingCost"));
        JsonNode queue = find(array(gs["pq"], "aq"), id);
        if (queue == null)
        {
            queue = new JsonObject { ["i"] = id, ["ct"] = ((long)Math.Floor(time + col(unit, "TrainingTime"))).ToString(), ["q"] = new JsonArray() };
            array(gs["pq"], "aq").Add(queue);
        }
        JsonArray units = array(queue, "q");
        JsonNode lastOfKind = units.LastOrDefault(u => num(u["t"]) == tid && num(u["l"]) == level);
        units.Insert(lastOfKind == null ? units.Count : units.IndexOf(lastOfKind) + 1,
            new JsonObject { ["i"] = (nextEntityID++).ToString(), ["t"] = tid.ToString(), ["l"] = level.ToString() });

        JsonObject reply = new JsonObject { ["r"] = resources(gs), ["i"] = id };
        addArmyQueue(gs, time, id, reply);
        return reply.ToJsonString();
    }

    //Units of the kind, at the level researched, leave the barrack's queue and their training cost is given
    // back; when the kind in training is gone the next kind starts now.
    string cancelUnits(JsonObject gs, double time, string id, int tid, int count)
    {
        JsonNode queue = find(array(gs["pq"], "aq"), id);
        int level = researchLevel(gs, tid);
        Dictionary<string, string> unit = model("UnitModel", tid, level);
        for (int i = 0; i < count && queue != null; i++)
        {
            JsonArray units = array(queue, "q");
            JsonNode cancelled = units.FirstOrDefault(u => num(u["t"]) == tid && num(u["l"]) == level);
            if (cancelled == null) break;
            bool wasTraining = units.IndexOf(cancelled) == 0;
            units.Remove(cancelled);
            give(gs, unit["TrainingResource"], col(unit, "TrainingCost"));
            if (units.Count == 0) array(gs["pq"], "aq").Remove(queue);
            else if (wasTraining && num(units[0]["t"]) != tid)
                queue["ct"] = ((long)Math.Floor(time + col(unitModel(units[0]), "TrainingTime"))).ToString();
        }
        JsonObject reply = new JsonObject { ["r"] = resources(gs), ["i"] = id };
        addArmyQueue(gs, time, id, reply);
        return reply.ToJsonString();
    }

    //For the gems the queue's remaining time costs, its units join the army at once as far as the army camps
    // have room.
    string finishNowTraining(JsonObject gs, double time, string id)
    {
        JsonNode queue = find(array(gs["pq"], "aq"), id);
        if (queue != null)
        {
            JsonArray units = array(queue, "q");
            float remaining = Math.Max(0f, (float)(num(queue["ct"]) - time));
            for (int i = 1; i < units.Count; i++) remaining += col(unitModel(units[i]), "TrainingTime");
            give(gs, "Gems", -gemsForTime(remaining));
            while (array(gs["pq"], "aq").Contains(queue) && col(unitModel(units[0]), "HousingSpace") <= campRoom(gs))
                trainFirst(gs, queue, time);
        }
        JsonObject reply = resources(gs);
        reply["au"] = array(gs, "au").DeepClone();
        return reply.ToJsonString();
    }

    //The research raises the level of its unit or spell and leaves the lab.
    static void endResearch(JsonObject gs, JsonNode research)
    {
        JsonNode known = array(gs, "ri").FirstOrDefault(r => num(r["t"]) == num(research["t"]));
        if (known == null) array(gs, "ri").Add(known = new JsonObject { ["t"] = str(research["t"]) });
        known["l"] = (num(research["l"]) + 1).ToString();
        array(gs, "rq").Remove(research);
    }

    //The lab researches the next level of the unit or spell, paid as its table's row of the level researched
    // says, until its upgrade time is over; a research the lab ran before is over, as the client starts one only in a
    // free lab.
    string research(JsonObject gs, double time, string table, string id, int tid)
    {
        JsonNode before = find(array(gs, "rq"), id);
        if (before != null) endResearch(gs, before);
        int level = researchLevel(gs, tid);
        Dictionary<string, string> row = model(table, tid, level);
        pay(gs, row["UpgradeResource"], col(row, "UpgradeCost"));
        array(gs, "rq").Add(new JsonObject
        {
            ["i"] = id, ["t"] = tid.ToString(), ["l"] = level.ToString(), ["ct"] = ((long)Math.Floor(time + col(row, "UpgradeTimeH") * 3600)).ToString(),
        });
        JsonObject reply = resources(gs);
        reply["i"] = id;
        reply["rq"] = array(gs, "rq").DeepClone();
        return reply.ToJsonString();
    }

    //For the gems its remaining time costs, the lab's research is over at once.
    string finishNowResearch(JsonObject gs, double time, string id)
    {
        JsonNode research = find(array(gs, "rq"), id);
        if (research != null)
        {
            give(gs, "Gems", -gemsForTime(Math.Max(0f, (float)(num(research["ct"]) - time))));
            endResearch(gs, research);
        }
        JsonObject reply = resources(gs);
        reply["i"] = id;
        reply["ri"] = array(gs, "ri").DeepClone();
        return reply.ToJsonString();
    }

    //For the gems its remaining time costs, the building's creation or upgrade is over at once.
    string finishNowBuilding(JsonObject gs, double time, string id)
    {
        JsonNode building = find(array(gs["bm"], "b"), id) ?? find(array(gs["bm"], "t"), id);
        if (building == null) return "{}";
        if (num(building["ct"]) > 0)
        {
            give(gs, "Gems", -gemsForTime(Math.Max(0f, (float)(num(building["ct"]) - time))));
            building["l"] = (num(building["l"]) + 1).ToString();
            building["ct"] = "0";
        }
        JsonObject reply = resources(gs);
        foreach (string key in new[] { "i", "t", "l", "ct" }) reply[key] = str(building[key]);
        addArmyQueue(gs, time, id, reply);
        return reply.ToJsonString();
    }

    //The building's creation or upgrade stops and its cost is given back; a building being created (at level 0)
    // is deleted.
    string cancelConstruction(JsonObject gs, double time, string id)
    {
        JsonArray entities = find(array(gs["bm"], "b"), id) != null ? array(gs["bm"], "b") : array(gs["bm"], "t");
        JsonNode building = find(entities, id);
        if (building == null) return "{}";
        if (num(building["ct"]) > 0)
        {
            Dictionary<string, string> next = model(entities == array(gs["bm"], "b") ? "BuildingModel" : "TrapModel", num(building["t"]), num(building["l"]) + 1);
            give(gs, next["BuildResource"], col(next, "BuildCost"));
            building["ct"] = "0";
        }
        if (num(building["l"]) == 0)
        {
            entities.Remove(building);
            JsonNode army = find(array(gs["bm"], "du"), id);
            if (army != null) array(gs["bm"], "du").Remove(army);
        }
        JsonObject reply = new JsonObject { ["b"] = building.DeepClone(), ["r"] = resources(gs) };
        addArmyQueue(gs, time, id, reply);
        return reply.ToJsonString();
    }

    //For the gems its remaining time costs, the obstacle is cleared at once.
    string finishNowClearing(JsonObject gs, double time, string id)
    {
        JsonArray obstacles = array(gs["bm"], "e");
        JsonNode obstacle = find(obstacles, id);
        if (obstacle != null && num(obstacle["ct"]) > 0)
        {
            give(gs, "Gems", -gemsForTime(Math.Max(0f, (float)(num(obstacle["ct"]) - time))));
            obstacles.Remove(obstacle);
        }
        return resources(gs).ToJsonString();
    }

    //The obstacle's clearing stops and its clear cost is given back.
    string cancelClearing(JsonObject gs, string id)
    {
        JsonNode obstacle = find(array(gs["bm"], "e"), id);
        if (obstacle == null) return "{}";
        if (num(obstacle["ct"]) > 0)
        {
            Dictionary<string, string> env = model("EnvironmentModel", num(obstacle["t"]), 1);
            give(gs, env["ClearResource"], col(env, "ClearCost"));
            obstacle["ct"] = "0";
        }
        return new JsonObject { ["r"] = resources(gs), ["e"] = obstacle.DeepClone() }.ToJsonString();
    }
}
