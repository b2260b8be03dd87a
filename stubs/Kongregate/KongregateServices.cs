// Stands in for Kongregate's JavaScript API (kongregate.services on the game's Kongregate page). The game does not run
// on a Kongregate page here, so the player stays a guest and the registration box cannot show.
using System;

public static class KongregateServices
{
    public static void ShowRegistrationBox()
    {
        Console.WriteLine("Kongregate: not on a Kongregate page, registration box not shown");
    }
}
