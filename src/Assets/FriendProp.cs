/*
 * Holds a friend's fbid and name; ToString joins both into one line.
 */
using UnityEngine;

public class FriendProp
{
        public string fbid;
        public string name;

        public override string ToString()
        {
                return "fbid:"+fbid+" name:"+name;
        }
}
