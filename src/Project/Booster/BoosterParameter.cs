/*
 * Serializable record pairing a booster with a token count and an unlock score.
 */
using System;

    [Serializable]
    public class BoosterParameter {
        public Booster booster;
        public int tokenCount;
        public int unlockedScore;
    }
