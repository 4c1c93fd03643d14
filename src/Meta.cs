namespace Visual_Scenery_Mover
{
    ///<summary>Lookup functions for tag meta</summary>
    public class Meta
    {
        //Returns the tag number with this ID, or -1 when no tag has it
        public static int FindMetaByID(int id, Tags.TagInfo[] tagInfo)
        {
            for (int currentTag = 0; currentTag < tagInfo.Length; currentTag++)
            {
                if (tagInfo[currentTag].TagID == id)
                {
                    return currentTag;
                }
            }

            return -1;
        }
    }
}
