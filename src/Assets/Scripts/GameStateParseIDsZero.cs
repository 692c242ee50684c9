/*
 * Accepts a SimpleJSON map node in its constructor and in its parse method.
 */
using UnityEngine;
using SimpleJSON;


public class GameStateParseIDsZero {

    public GameStateParseIDsZero(JSONNode mapNode)
    {

    }

    public void parse(JSONNode mapNode)
    {

    }
}
