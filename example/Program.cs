using System;
using System.IO;
using System.Windows.Forms;
using Visual_Scenery_Mover;

namespace Example
{
    ///<summary>Opens a map, lists its BSP tags and looks up a tag and its model</summary>
    public class Program
    {
        //Arguments: MAP INDEXOFFSET TAGCOUNT NAMESOFFSET SECONDARYMAGIC TYPE PATH
        public static void Main(string[] args)
        {
            Map.mp.Add(new Map { mapLoc = args[0] });

            Tags tags;
            using (BinaryReader br = new BinaryReader(File.OpenRead(args[0])))
            {
                tags = new Tags(br, int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]));
            }

            TreeNode head = tags.LoadBSPTagsIntoTreenodes(true, 0);
            Console.WriteLine(head.Text);
            foreach (TreeNode node in head.Nodes)
            {
                Console.WriteLine("  " + node.Text);
            }

            int tagnumber = tags.FindByTagAndTagType(args[5], args[6]);
            Console.WriteLine("tag " + tagnumber + ", model " + tags.FindModelByBaseClass(tagnumber, args[0]));
        }
    }
}
