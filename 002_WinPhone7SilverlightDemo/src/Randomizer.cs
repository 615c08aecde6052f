/*
 * Lazily creates one shared Random and returns that same instance on every call.
 */
using System;

namespace WinPhone7SilverlightDemo
{
    public class Randomizer
    {
        private static Random randomizer;

        public static Random GetRandomizer()
        {
            return randomizer ?? (randomizer = new Random());
        }
    }
}
