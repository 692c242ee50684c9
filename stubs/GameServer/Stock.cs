// The player's stock in the game server stand-in: what its collectors produce and it collects, its caravans, its items
// (opened and used, with the units and buildings they give), the mana it brews, its shield, its defense army's unit kind,
// and the marches it boosts or moves its base by. Each command changes the player's game state by the game's CSV tables
// and answers as the client's CMDCheck method of the same name reads it.
using System.Globalization;
using System.Text.Json.Nodes;
using GarnoVik.Game;

partial class GameServer
{
    static double dbl(JsonNode n)
    {
        double d;
        return n != null && double.TryParse(n.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
    }

    static float floatGlobal(string name)
    {
        return float.Parse(table("GlobalsModel").First(r => r["Name"] == name)["FloatValue"], CultureInfo.InvariantCulture);
    }

    // The level-th row of the name in the table, as BaseModel.FindByName reads it.
    static Dictionary<string, string> named(string tableName, string name, int level)
    {
        return table(tableName).Where(r => r["Name"] == name).Skip(Math.Max(level, 1) - 1).FirstOrDefault();
    }

    static string tidOf(string name)
    {
        return ((int)Enum.Parse<TID>(name)).ToString();
    }

    // A caravan lasts the LifeTime of its cart (CartModel), the Resource Kart of the resources it carries as the client picks it.
    static int lifeTime(TID kart, JsonNode loot)
    {
        return seconds(table("CartModel").Last(r => r["TID"] == kart.ToString() && (loot == null || bool.Parse(r["ContaintGold"]) == num(loot["g"]) > 0
            && bool.Parse(r["ContaintFood"]) == num(loot["f"]) > 0 && bool.Parse(r["ContaintGem"]) == num(loot["ge"]) > 0)), "LifeTime");
    }

    // What the storages built hold of the resource (gems have no limit).
    static int storage(JsonObject gs, string key)
    {
        if (key == "ge") return int.MaxValue;
        string column = key == "g" ? "MaxStoredGold" : key == "f" ? "MaxStoredFood" : "MaxMana";
        return array(gs["bm"], "b").Where(b => num(b["l"]) > 0).Select(b => model("BuildingModel", num(b["t"]), num(b["l"])))
            .Where(m => m != null && col(m, "ResourcePerHour") == 0 && resourceKey(m["ProducesResource"]) == key).Sum(m => col(m, column));
    }

    // What the player's game time brought: the collectors' stock grows; the items whose use is over leave, with the
    // buildings they put in the village; the caravans whose time is over leave.
    void produce(JsonObject gs, double time)
    {
        if (gs["ii"] == null) gs["ii"] = new JsonObject();
        JsonArray items = array(gs["ii"], "i");
        foreach (JsonNode b in array(gs["bm"], "b")) grow(b, items, time);
        foreach (JsonNode item in items.Where(i => num(i["ct"]) > 0 && num(i["ct"]) <= time).ToList())
        {
            items.Remove(item);
            if (model("ItemModel", num(item["t"]), num(item["l"]))["Behavior"] == "CreateBuilding")
                foreach (JsonNode id in array(item, "ei")) array(gs["bm"], "b").Remove(find(array(gs["bm"], "b"), str(id)));
        }
        JsonArray caravans = array(gs, "c");
        foreach (JsonNode caravan in caravans.Where(c => num(c["ct"]) <= time).ToList()) caravans.Remove(caravan);
    }

    // A collector's stock ("v") grows by its ResourcePerHour, and the percentage of each collector boost used on it while it
    // lasts, from when it was last counted ("s") up to its ResourceMax; not while it is built or upgraded.
    static void grow(JsonNode b, JsonArray items, double time)
    {
        int completeTime = num(b["ct"]);
        Dictionary<string, string> m = model("BuildingModel", num(b["t"]), num(b["l"]) + (completeTime > 0 ? 1 : 0));
        double rate = col(m, "ResourcePerHour") / 3600.0;
        if (rate <= 0) return;
        if (completeTime > time)
        {
            b["s"] = time.ToString(CultureInfo.InvariantCulture);
            return;
        }
        double from = Math.Max(b["s"] == null ? time : dbl(b["s"]), completeTime);
        double units = rate * (time - from);
        foreach (JsonNode item in items.Where(i => num(i["ct"]) > 0 && array(i, "ei").Any(e => str(e) == str(b["i"]))))
            units += rate * col(model("ItemModel", num(item["t"]), num(item["l"])), "BuffValuePercentage") / 100 * Math.Max(0, Math.Min(time, num(item["ct"])) - from);
        int stock = Math.Min(col(m, "ResourceMax"), num(b["v"]) + (int)units);
        b["v"] = stock.ToString();
        b["s"] = (stock == col(m, "ResourceMax") ? time : time - (units - Math.Floor(units)) / rate).ToString(CultureInfo.InvariantCulture);
    }

    // The player's stock commands: the reply, or null for another command.
    string stockCommand(CMD cmd, string uid, string[] args)
    {
        JsonObject gs;
        switch (cmd)
        {
            case CMD.CollectResources:
            case CMD.CollectCaravan:
            case CMD.OpenItem:
            case CMD.UseItem:
            case CMD.TrainMana:
            case CMD.RemoveShield:
            case CMD.ChangeDefenseArmyTid:
                if (!players.TryGetValue(uid ?? "", out gs)) return "{}";
                break;
            default:
                return null;
        }
        double time = clock(uid);
        if (cmd == CMD.CollectCaravan) caravansArrived(uid, gs, args[0]);
        settle(gs, time);
        switch (cmd)
        {
            case CMD.CollectResources: return collectResources(gs, args[0]);
            case CMD.CollectCaravan: return collectCaravan(gs, args[0]);
            case CMD.OpenItem: return openItem(gs, args);
            case CMD.UseItem: return useItem(gs, time, args);
            case CMD.TrainMana: return trainMana(gs, time, args[0], int.Parse(args[1]));
            case CMD.RemoveShield:
                gs["pi"]["sct"] = "0";
                return new JsonObject { ["sct"] = "0" }.ToJsonString();
            default: return changeDefenseArmy(gs, args[0], int.Parse(args[1]));
        }
    }

    // The collector's stock goes into the storages as far as they hold it; the rest stays in the collector.
    static string collectResources(JsonObject gs, string id)
    {
        JsonNode building = find(array(gs["bm"], "b"), id);
        if (building == null) return "{}";
        string key = resourceKey(model("BuildingModel", num(building["t"]), num(building["l"]))["ProducesResource"]);
        int taken = Math.Min(num(building["v"]), Math.Max(0, storage(gs, key) - num(gs["pi"][key])));
        building["v"] = (num(building["v"]) - taken).ToString();
        gs["pi"][key] = (num(gs["pi"][key]) + taken).ToString();
        JsonObject reply = resources(gs);
        reply["i"] = id;
        reply["b"] = building.DeepClone();
        return reply.ToJsonString();
    }

    // A resource caravan gives the storages what they hold of its loot and leaves once it is empty. A chest caravan leaves
    // its chest in the inventory under a new id (the reply's ii, with the caravan's id).
    string collectCaravan(JsonObject gs, string caravanID)
    {
        JsonArray caravans = array(gs, "c");
        JsonNode caravan = find(caravans, caravanID);
        JsonObject chest = null;
        if (caravan != null && num(caravan["t"]) != (int)TID.TID_RESOURCE_KART)
        {
            caravans.Remove(caravan);
            chest = new JsonObject { ["i"] = (nextEntityID++).ToString(), ["t"] = tidOf(model("ChestModel", num(caravan["tt"]), num(caravan["cl"]))["ItemAssociated"]),
                ["l"] = str(caravan["cl"]), ["ct"] = "0" };
            array(gs["ii"], "i").Add(chest.DeepClone());
            chest["ci"] = caravanID;
        }
        else if (caravan != null)
        {
            foreach (string key in new[] { "g", "f", "ge" })
            {
                int taken = Math.Min(num(caravan[key]), Math.Max(0, storage(gs, key) - num(gs["pi"][key])));
                caravan[key] = (num(caravan[key]) - taken).ToString();
                gs["pi"][key] = (num(gs["pi"][key]) + taken).ToString();
            }
            if (num(caravan["g"]) + num(caravan["f"]) + num(caravan["ge"]) == 0) caravans.Remove(caravan);
        }
        JsonObject reply = resources(gs);
        reply["c"] = caravans.DeepClone();
        if (chest != null) reply["ii"] = new JsonObject { ["i"] = chest };
        return reply.ToJsonString();
    }

    // The chest gives the item it holds, or, when the game state does not set it, the one the player's open chose (its TID
    // and level follow the chest's id); the item takes the chest's place and id in the inventory.
    static string openItem(JsonObject gs, string[] args)
    {
        JsonArray items = array(gs["ii"], "i");
        JsonNode chest = find(items, args[0]);
        JsonNode holds = chest?["c"] ?? (args.Length > 2 ? new JsonObject { ["t"] = args[1], ["l"] = args[2] } : null);
        if (chest == null || holds == null) return "{}";
        JsonObject item = new JsonObject { ["i"] = args[0], ["t"] = str(holds["t"]), ["l"] = str(holds["l"]), ["ct"] = "0" };
        items[items.IndexOf(chest)] = item;
        return new JsonObject { ["i"] = item.DeepClone() }.ToJsonString();
    }

    // The item is in use until its time is over ("ct", -1 for ever) and names what it affects ("ei"): the units it adds to
    // the army, the building it puts on the cell that follows its id, or the collectors it boosts.
    string useItem(JsonObject gs, double time, string[] args)
    {
        JsonNode item = find(array(gs["ii"], "i"), args[0]);
        if (item == null) return "{}";
        Dictionary<string, string> m = model("ItemModel", num(item["t"]), num(item["l"]));
        JsonArray affected = new JsonArray();
        JsonObject reply = new JsonObject();
        double end = -1;
        if (m["Behavior"] == "SpawnUnit")
        {
            string unit = tidOf(named("UnitModel", m["SummonUnit"], col(m, "UnitLevel"))["TID"]);
            for (int i = 0; i < col(m, "UnitCount"); i++)
            {
                affected.Add((nextEntityID++).ToString());
                array(gs, "au").Add(new JsonObject { ["i"] = str(affected.Last()), ["t"] = unit, ["l"] = col(m, "UnitLevel").ToString() });
            }
            reply["au"] = array(gs, "au").DeepClone();
        }
        else if (m["Behavior"] == "CreateBuilding")
        {
            end = Math.Floor(time + col(m, "TowerDurationH") * 3600);
            JsonObject building = new JsonObject { ["i"] = (nextEntityID++).ToString(), ["t"] = tidOf(named("BuildingModel", m["SummonTower"], col(m, "TowerLevel"))["TID"]),
                ["l"] = col(m, "TowerLevel").ToString(), ["x"] = args[1], ["y"] = args[2], ["u"] = "0", ["ct"] = "0" };
            array(gs["bm"], "b").Add(building);
            affected.Add(str(building["i"]));
            reply["b"] = new JsonObject { ["i"] = str(building["i"]), ["t"] = str(building["t"]), ["ct"] = end.ToString(CultureInfo.InvariantCulture) };
        }
        else
        {
            end = Math.Floor(time + col(m, "BuffDurationH") * 3600);
            foreach (JsonNode b in array(gs["bm"], "b"))
            {
                Dictionary<string, string> bm = model("BuildingModel", num(b["t"]), Math.Max(1, num(b["l"])));
                if (m["ActivateBuff"].StartsWith("BoostCollector") && col(bm, "ResourcePerHour") > 0 && m["ActivateBuff"].Contains(bm["ProducesResource"])) affected.Add(str(b["i"]));
            }
        }
        item["ct"] = end.ToString(CultureInfo.InvariantCulture);
        item["ei"] = affected;
        reply["i"] = item.DeepClone();
        return reply.ToJsonString();
    }

    // The spell house brews the units of mana, paid: after the ones brewing, else the first one from now.
    static string trainMana(JsonObject gs, double time, string id, int count)
    {
        JsonNode house = find(array(gs["bm"], "b"), id);
        if (house == null) return "{}";
        Dictionary<string, string> m = model("BuildingModel", num(house["t"]), num(house["l"]));
        pay(gs, m["ManaResource"], count * col(m, "ManaTrainingCost"));
        JsonNode brewing = gs["pq"]["rq"];
        if (brewing == null) gs["pq"]["rq"] = brewing = new JsonObject { ["i"] = id, ["n"] = "0", ["ct"] = ((long)Math.Floor(time + col(m, "ManaTrainingTime"))).ToString() };
        brewing["n"] = (num(brewing["n"]) + count).ToString();
        brewing["tl"] = ((int)(num(brewing["ct"]) - time)).ToString();
        JsonObject reply = resources(gs);
        reply["i"] = id;
        reply["rq"] = new JsonArray(brewing.DeepClone());
        return reply.ToJsonString();
    }

    // The defense army takes the unit kind, with as many units as its level's row gives that kind.
    string changeDefenseArmy(JsonObject gs, string id, int tid)
    {
        JsonNode army = find(array(gs["bm"], "du"), id);
        JsonNode building = find(array(gs["bm"], "b"), id);
        if (army == null || building == null) return "{}";
        string unit = table("UnitModel").First(r => r["TID"] == ((TID)tid).ToString())["Name"];
        int size = col(table("DefenseArmyLevelModel").First(r => r["Name"] == Math.Max(1, num(building["l"])).ToString()), unit);
        JsonArray units = array(army, "is");
        while (units.Count > size) units.RemoveAt(units.Count - 1);
        while (units.Count < size) units.Add((nextEntityID++).ToString());
        army["t"] = tid.ToString();
        return new JsonObject { ["i"] = id, ["du"] = array(gs["bm"], "du").DeepClone() }.ToJsonString();
    }

    // The gems of a march's boost, as BigMapExtensions.getBigMapMoveInfoCost counts them: a march out by the housing space
    // of its units, a march home by the loot of its caravan (boosted with it and paid once), a caravan by its gold and food,
    // the base by its fixed cost.
    int boostCost(JsonNode move)
    {
        TID kind = (TID)num(move["t"]);
        if (kind == TID.TID_BIG_MAP_MOVABLE_BASE) return (int)global("BIG_MAP_MOVE_BASE_BOOST_COST");
        if (kind == TID.TID_BIG_MAP_MOVABLE_RESOURCE) return marchCost("RESOURCE_CARAVAN_", new[] { 0, 10000, 100000, 1000000, 10000000 }, num(move["r"]?["g"]) + num(move["r"]?["f"]));
        if (str(move["pid"]) != str(move["did"]))
            return marchCost("HOUSING_SPACE_", new[] { 0, 50, 100, 150, 250 }, array(move, "u").Sum(u => col(unitModel(u), "HousingSpace")));
        bool withCaravan = moves.Values.Any(m => num(m["t"]) == (int)TID.TID_BIG_MAP_MOVABLE_RESOURCE && str(m["did"]) == str(move["did"]) && str(m["oid"]) == str(move["oid"]));
        return withCaravan ? 0 : marchCost("RESOURCE_CARAVAN_", new[] { 0, 10000, 100000, 1000000, 10000000 }, 0);
    }

    // GlobalsModel's MARCH_BOOST_ prices between the bounds of the value, as getCompareResult draws the line between them.
    static int marchCost(string name, int[] bounds, int value)
    {
        int i = Math.Max(0, Array.FindIndex(bounds, b => value <= b) - 1);
        float low = global("MARCH_BOOST_" + name + bounds[Math.Max(1, i)]), high = global("MARCH_BOOST_" + name + bounds[i + 1]);
        return (int)Math.Round((high - low) / (bounds[i + 1] - bounds[i]) * (value - bounds[i]) + low);
    }

    // A boosted march, paid, takes BIG_MAP_MOVE_BOOST of the time its move (the whole tiles it crosses, times the seconds per
    // tile of its kind, less the boosts before) took, and arrives sooner by the rest.
    void boostMove(string moveID)
    {
        JsonNode move;
        JsonObject gs;
        if (!moves.TryGetValue(moveID ?? "", out move)) return;
        if (players.TryGetValue(str(move["pid"]) ?? "", out gs)) give(gs, "Gems", -boostCost(move));
        TID kind = (TID)num(move["t"]);
        string perTile = kind == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT ? "SCOUT" : kind == TID.TID_BIG_MAP_MOVABLE_BASE ? "BASE" : "DEFAULT";
        int dx = num(move["dx"]) - num(move["ox"]), dy = num(move["dy"]) - num(move["oy"]);
        float boost = floatGlobal("BIG_MAP_MOVE_BOOST");
        float duration = (int)Math.Sqrt(dx * dx + dy * dy) * floatGlobal("BIG_MAP_MOVE_" + perTile + "_SEC_PER_TILE") * (float)Math.Pow(boost, num(move["bt"]));
        move["ct"] = (dbl(move["ct"]) - (duration - duration * boost)).ToString(CultureInfo.InvariantCulture);
        move["bt"] = (num(move["bt"]) + 1).ToString();
    }

    // A base march that has reached its cell (its wait there aside) moves its player's node to the cell.
    void basesMoved()
    {
        float wait = floatGlobal("BIG_MAP_MOVE_WAIT_SEC");
        foreach (JsonNode move in moves.Values.Where(m => num(m["t"]) == (int)TID.TID_BIG_MAP_MOVABLE_BASE && dbl(m["ct"]) - wait <= now()).ToList())
        {
            moves.Remove(str(move["i"]));
            JsonObject gs;
            if (players.TryGetValue(str(move["pid"]) ?? "", out gs)) gs["pi"]["m"] = new JsonObject { ["x"] = str(move["dx"]), ["y"] = str(move["dy"]) };
        }
    }
}
