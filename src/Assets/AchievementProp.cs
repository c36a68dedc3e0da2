/*
 * Holds one achievement's data: title and description, group, numeric goals for distance, coins,
 * hit-free seconds, unlocked textures and four stunt kinds, plus flags for Facebook sharing and
 * unlock state.
 */
using UnityEngine;

public class AchievementProp
{
        public int uniqueId;
        public string title;
        public string description;
        public bool lifetime;
        public string group_code;
        public int distance;
        public int coins;
        public int no_hit_in_seconds;
        public int textures_unlocked;
        public int stunt_jump;
        public int stunt_wheelie;
        public int stunt_chair;
        public int stunt_drift;

        public bool bRequireSharingToFacebook;

        public bool unlocked = false;   // make sure to check this before displaying the description
        public bool tempUnlocked = false;
}
