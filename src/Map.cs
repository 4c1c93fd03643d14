using System.Collections.Generic;

namespace Visual_Scenery_Mover
{
    ///<summary>A map that is open, with the path of its map file</summary>
    public class Map
    {
        //The maps that are open, by map number
        public static List<Map> mp = new List<Map>();

        public string mapLoc;
    }
}
