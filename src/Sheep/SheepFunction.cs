/*
 * Shared sheep helpers: a layer mask for feed objects, and a random name drawn from the female
 * list for gender 0 or the male list for any other value.
 */
using UnityEngine;

public static class SheepFunction
{
    // Layer 9 holds the feeds
    public static int feedLayer = 1 << 9;

    static string[] femaleNames = { "Daisy", "Bella", "Molly", "Rosie", "Lulu", "Poppy", "Lily", "Cotton" };
    static string[] maleNames = { "Shaun", "Barney", "Woolly", "Timmy", "Rocky", "Buster", "Angus", "Oscar" };

    public static string RandomName(int gender)
    {
        string[] names = gender == 0 ? femaleNames : maleNames;
        return names[Random.Range(0, names.Length)];
    }
}
