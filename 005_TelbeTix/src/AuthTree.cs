/*
 * Models a tree of nodes, each with fixed-size header, payload and raw byte buffers, a parent link
 * and an offset that UpdateOffset shifts across a whole subtree; a second class holds a long
 * start/end pair.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TelbeTix
{
    public class AuthTree
    {
        public byte[] Header;
        public byte[] Payload;
        public byte[] RawData;
        public AuthTree Parent { get; set; }
        public ReadOnlyCollection<AuthTree> Children => Childs.AsReadOnly();
        List<AuthTree> Childs = null;
        public int pOffset = 0;
        public bool IsTreeEnd = false;
        public int treeIndex = 0;

        public AuthTree()
        {
            Header = new byte[10];
            Payload = new byte[50];
            RawData = new byte[100];
            Childs = new List<AuthTree>();
            pOffset = 0;
            IsTreeEnd = false;
            treeIndex = 0;
        }
        public void AddChildern(AuthTree child)
        {
            // Sets the back link first; adding the same child twice lists it twice.
            child.Parent = this;
            Childs.Add(child);
        }
        internal void ClearChildren()
        {
            Childs.Clear();
        }
        public void UpdateOffset(int difference)
        {
            // Shifts this node and then every descendant: 4 on a root at 10 with a child at 12
            // gives 14 and 16.
            pOffset += difference;
            foreach (AuthTree c in Childs)
            {
                c.UpdateOffset(difference);
            }
        }
    }
    class AsnInternalComponent
    {
        public AsnInternalComponent() { }
        public long LevelStart { get; set; }
        public long LevelEnd { get; set; }
    }
   
}
