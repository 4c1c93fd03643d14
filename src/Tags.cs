using System.Windows.Forms;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace Visual_Scenery_Mover
{
    ///<summary>A class that loads tag data and contains lookup functions</summary>
    public class Tags
    {
        public Tags(BinaryReader br, int offsetOfObjectIndex, int objectCount, int fileTableOffset, int secondaryMagic)
        {
            br.BaseStream.Position = offsetOfObjectIndex;
            this.tagInfo = new TagInfo[objectCount];
            List<string> tagTypes = new List<string>();

            for (int currentTag = 0; currentTag < objectCount; currentTag++)
            {
                // Type codes are stored with their four characters in reverse order, so reversing
                // them lets them match literals such as "sbsp". Each index entry is read as four
                // characters followed by three Int32 values (ID, offset, size).
                string tagType = backwards(new string(br.ReadChars(4)));
                if (!tagTypes.Contains(tagType)) tagTypes.Add(tagType);
                tagInfo[currentTag].TagType = tagType;
                tagInfo[currentTag].TagID = br.ReadInt32();
                // The stored offset has secondaryMagic subtracted so MetaOffset can be used
                // directly as a stream position.
                tagInfo[currentTag].MetaOffset = br.ReadInt32() - secondaryMagic;
                tagInfo[currentTag].MetaSize = br.ReadInt32();
            }

            //Go to the file name table
            br.BaseStream.Position = fileTableOffset;

            // Names are zero-terminated and read in index order, so the nth name belongs to the
            // nth index entry.
            for (int currentTagnum = 0; currentTagnum < objectCount; currentTagnum++)
            {
                char tagChar;
                tagInfo[currentTagnum].TagPath = String.Empty;
                while ((tagChar = br.ReadChar()) != 0)
                {
                    //Add that character to the name
                    tagInfo[currentTagnum].TagPath += tagChar;
                }
            }
        }

        public TagInfo[] tagInfo;

        public struct TagInfo
        {
            public int TagID;
            public string TagType;
            public int MetaOffset;
            public int MetaSize;
            public string TagPath;
        }

        /// <summary>
        /// Reverses character order, for example "psbs" becomes "sbsp".
        /// </summary>
        public string backwards(string str)
        {
            char[] array = str.ToCharArray();
            Array.Reverse(array);
            return new string(array);
        }

        //Load all sbsp tags into a treenode
        public TreeNode LoadBSPTagsIntoTreenodes(bool ViewShortenedTagpaths, int mapnum)
        {
            TreeNode head = new TreeNode(Map.mp[mapnum].mapLoc.Substring(Map.mp[mapnum].mapLoc.LastIndexOf('\\') + 1)); //Create a node named after the map in the tree.
            // The "#file#" prefix on the map node and "#tagp#" on entry nodes let tree handlers
            // tell the two kinds apart.
            head.Tag = ("#file#" + Map.mp[mapnum].mapLoc); //HEADER

            for (int currentTag = 0; currentTag < this.tagInfo.Length; currentTag++)
            {
                if (this.tagInfo[currentTag].TagType == "sbsp") //Find all sbsp tags..
                {
                    TreeNode subitem = new TreeNode();

                    if (ViewShortenedTagpaths)
                    {
                        //Check for a tag path first - set a empty name just in case
                        if ((this.tagInfo[currentTag].TagPath != String.Empty) && (this.tagInfo[currentTag].TagPath.LastIndexOf('\\') != -1)) subitem.Text = this.tagInfo[currentTag].TagPath.Substring(this.tagInfo[currentTag].TagPath.LastIndexOf('\\') + 1);
                        else subitem.Text = this.tagInfo[currentTag].TagPath;
                    }
                    else //If we want to view the full tag path..
                    {
                        subitem.Text = this.tagInfo[currentTag].TagPath;
                    }

                    subitem.Tag = ("#tagp#" + this.tagInfo[currentTag].TagPath);

                    head.Nodes.Add(subitem);
                }
            }

            return head;
        }

        //Tag finders
        public int FindByTagAndTagType(string type, string name)
        {
            for (int currentTag = 0; currentTag < tagInfo.Length; currentTag++)
            {
                // Exact, case-sensitive match; the first matching entry wins if there are
                // duplicates.
                if ((type == tagInfo[currentTag].TagType) && (name == tagInfo[currentTag].TagPath))
                {
                    return currentTag;
                }
            }

            return -1; //'-1' = tag not found. always use a check for this.
        }

        //Finds the model of an object by using it's base class (Creature/Vehicle/Scenery/Biped/etc.)
        public int FindModelByBaseClass(int tagnumber, string mapLoc)
        {
            // A -1 from FindByTagAndTagType passes straight through, so the two calls can be
            // chained.
            if (tagnumber == -1) return -1; //Return '-1' if the tag was not found/doesn't exist.

            //Only object classes have a model
            switch (tagInfo[tagnumber].TagType)
            {
                case "itmc":
                case "vehi":
                case "vehc":
                case "bloc":
                case "bipd":
                case "mach":
                case "ctrl":
                case "scen":
                case "eqip":
                case "weap":
                    break;
                default:
                    return -1;
            }

            using (BinaryReader br = new BinaryReader(new FileStream(mapLoc, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                switch (tagInfo[tagnumber].TagType)
                {
                    case "vehc":
                    case "itmc":
                        // For these two types, the ID at offset 20 is resolved and the model lookup
                        // continues from that tag instead, or -1 is returned when no tag has that ID.
                        br.BaseStream.Position = tagInfo[tagnumber].MetaOffset + 20;
                        tagnumber = Meta.FindMetaByID(br.ReadInt32(), tagInfo);
                        if (tagnumber == -1) return -1;
                        break;
                }

                //Look for the model tag ID and find the model tagnumber using Meta.FindMetaByID
                br.BaseStream.Position = tagInfo[tagnumber].MetaOffset + 56;
                int modeltagnumber = Meta.FindMetaByID(br.ReadInt32(), tagInfo);

                if (modeltagnumber == -1)
                {
                    return -1;
                }

                br.BaseStream.Position = tagInfo[modeltagnumber].MetaOffset + 4;
                int gbxmodelnumber = Meta.FindMetaByID(br.ReadInt32(), tagInfo);

                return gbxmodelnumber;
            }
        }
    }
}
