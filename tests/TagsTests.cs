/*
 * Writes a small map file to a temporary path and checks that Tags reads its index and names,
 * lists its sbsp tags under a map node, finds a tag by type and path, and follows meta IDs to a
 * model. Each test writes a fresh file with WriteMap and reads it with ReadTags, using the same
 * offsets, tag count and secondary magic for both. One test refills the shared static Map.mp list
 * first, so the map number it passes points at a known path.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Visual_Scenery_Mover;
using Xunit;

namespace Tests
{
    ///<summary>Tests of the four jobs of Tags, on a small map written here</summary>
    public class TagsTests
    {
        /// <summary>
        /// Index entries take 16 bytes each, so nine tags fill bytes 16 to 160, below the names at
        /// 256; the names total 126 bytes and end at 382, below the first meta block at 512.
        /// </summary>
        const int IndexOffset = 16;
        const int NamesOffset = 256;
        /// <summary>
        /// Added to each stored meta offset; ReadsTheTagIndex expects Tags to report the offset
        /// without it.
        /// </summary>
        const int SecondaryMagic = 0x4000;

        // Type, ID, path and the IDs stored in its meta (offset in the meta, ID)
        static readonly object[][] entries =
        {
            new object[] { "sbsp", 100, @"levels\test\bsp_a", new int[0] },
            new object[] { "weap", 101, @"weapons\rifle\rifle", new[] { 56, 102 } },
            new object[] { "mod2", 102, @"weapons\rifle\model", new[] { 4, 103 } },
            new object[] { "gbxm", 103, @"weapons\rifle\gbx", new int[0] },
            new object[] { "sbsp", 104, "bsp_b", new int[0] },
            new object[] { "vehc", 105, @"vehicles\warthog", new[] { 20, 101 } },
            new object[] { "scen", 106, @"scenery\rock", new[] { 56, 999 } },
            new object[] { "sbsp", 107, "", new int[0] },
            new object[] { "itmc", 108, @"items\broken", new[] { 20, 998 } },
        };

        static int MetaOffset(int tag)
        {
            // Each tag gets its own 64-byte meta block, so tag 5 starts at 512 + 5 * 64 = 832.
            return 512 + tag * 64;
        }

        static string WriteMap()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream, Encoding.ASCII);
            for (int tag = 0; tag < entries.Length; tag++)
            {
                bw.Seek(IndexOffset + tag * 16, SeekOrigin.Begin);
                // The type's chars are written reversed, one ASCII byte each, so sbsp is stored as
                // psbs; the tests expect it read back as sbsp.
                bw.Write(((string)entries[tag][0]).Reverse().ToArray());
                bw.Write((int)entries[tag][1]);
                bw.Write(MetaOffset(tag) + SecondaryMagic);
                bw.Write(64);
                int[] metaIDs = (int[])entries[tag][3];
                // Pairs of offset and ID: for tag 1, ID 102 lands at 576 + 56 = 632.
                for (int i = 0; i < metaIDs.Length; i += 2)
                {
                    bw.Seek(MetaOffset(tag) + metaIDs[i], SeekOrigin.Begin);
                    bw.Write(metaIDs[i + 1]);
                }
            }
            bw.Seek(NamesOffset, SeekOrigin.Begin);
            foreach (object[] entry in entries)
            {
                // The trailing zero ends each name; the empty path writes only the zero.
                bw.Write(Encoding.ASCII.GetBytes((string)entry[2] + "\0"));
            }
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, stream.ToArray());
            return path;
        }

        static Tags ReadTags(string path)
        {
            using (BinaryReader br = new BinaryReader(File.OpenRead(path)))
            {
                return new Tags(br, IndexOffset, entries.Length, NamesOffset, SecondaryMagic);
            }
        }

        [Fact]
        public void ReadsTheTagIndex()
        {
            Tags tags = ReadTags(WriteMap());
            Assert.Equal(entries.Select(e => (string)e[0]), tags.tagInfo.Select(t => t.TagType));
            Assert.Equal(entries.Select(e => (int)e[1]), tags.tagInfo.Select(t => t.TagID));
            Assert.Equal(entries.Select(e => (string)e[2]), tags.tagInfo.Select(t => t.TagPath));
            // The stored value was 832 plus 0x4000.
            Assert.Equal(MetaOffset(5), tags.tagInfo[5].MetaOffset);
            Assert.Equal(64, tags.tagInfo[5].MetaSize);
        }

        [Fact]
        public void ListsTheBSPTagsOfTheMapAsked()
        {
            // Clearing before adding puts test.map at map number 1, whatever other tests left in
            // the static list.
            Map.mp.Clear();
            Map.mp.Add(new Map { mapLoc = @"C:\maps\other.map" });
            Map.mp.Add(new Map { mapLoc = @"C:\maps\test.map" });
            Tags tags = ReadTags(WriteMap());

            // With true the tests expect names after the last backslash, with false the full
            // paths; both list sbsp tags 0, 4 and 7 in index order.
            AssertBSPTree(tags.LoadBSPTagsIntoTreenodes(true, 1), "bsp_a", "bsp_b", "");
            AssertBSPTree(tags.LoadBSPTagsIntoTreenodes(false, 1), @"levels\test\bsp_a", "bsp_b", "");
        }

        static void AssertBSPTree(TreeNode head, params string[] texts)
        {
            Assert.Equal("test.map", head.Text);
            Assert.Equal(@"#file#C:\maps\test.map", head.Tag);
            Assert.Equal(texts, head.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(new[] { @"#tagp#levels\test\bsp_a", "#tagp#bsp_b", "#tagp#" }, head.Nodes.Cast<TreeNode>().Select(n => n.Tag));
        }

        [Fact]
        public void FindsATagByTypeAndPath()
        {
            Tags tags = ReadTags(WriteMap());
            // Tag 4 is the only sbsp named bsp_b; a wrong type or an unknown path gives -1.
            Assert.Equal(4, tags.FindByTagAndTagType("sbsp", "bsp_b"));
            Assert.Equal(-1, tags.FindByTagAndTagType("weap", "bsp_b"));
            Assert.Equal(-1, tags.FindByTagAndTagType("sbsp", "bsp_c"));
        }

        [Fact]
        public void FindsTheModelOfAnObject()
        {
            string path = WriteMap();
            Tags tags = ReadTags(path);
            // Tag 1's meta holds 102 at byte 56, which is tag 2 (mod2); its meta holds 103 at byte
            // 4, which is tag 3 (gbxm); tag 5 reaches tag 1 through 101 at byte 20.
            Assert.Equal(3, tags.FindModelByBaseClass(1, path));
            Assert.Equal(3, tags.FindModelByBaseClass(5, path));
            // A BSP tag, tag number -1, and the IDs 999 and 998 that no tag has are all expected
            // to give -1.
            Assert.Equal(-1, tags.FindModelByBaseClass(0, path));
            Assert.Equal(-1, tags.FindModelByBaseClass(-1, path));
            Assert.Equal(-1, tags.FindModelByBaseClass(6, path));
            Assert.Equal(-1, tags.FindModelByBaseClass(8, path));
        }
    }
}
