/*
 * Writes tagged log lines through Unity's Debug.Log, with the category in square brackets before
 * the message, and holds the category names callers pass. For example, Log("x", AI) prints "[AI]
 * x".
 */
using UnityEngine;

public static class Debugger
{
    public const string GameEvent = "GameEvent";
    public const string UI = "UI";
    public const string Features = "Features";
    public const string SpecialCard = "SpecialCard";
    public const string PhotonCalls = "PhotonCalls";
    public const string AI = "AI";
    public const string AuctionEvent = "AuctionEvent";
    public const string Queue = "Queue";

    public static void Log(string message, string category)
    {
        Debug.Log("[" + category + "] " + message);
    }
}
