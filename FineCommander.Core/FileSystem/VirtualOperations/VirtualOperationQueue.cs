/*
 * An ordered list of pending virtual operations with a lazily assigned identity. Clone copies each
 * operation through its own Clone, and Clear lets each operation clear itself before the list is
 * emptied.
 */
using System;
using System.Collections.Generic;
namespace FineCommander.Core.FileSystem.VirtualOperations
{
    public class VirtualOperationQueue
    {
        readonly List<VirtualOperation> items = new List<VirtualOperation>();
        private Guid _queueId;

        public Guid QueueId
        {
            get
            {
                // An unset or Empty id is replaced with a new Guid on first read, so assigning
                // Guid.Empty yields a fresh id later.
                if (_queueId == Guid.Empty)
                {
                    _queueId = Guid.NewGuid();
                }
                return _queueId;
            }
            set { _queueId = value; }
        }

        public List<VirtualOperation> Items
        {
            // Returns the live list, so changes made through it affect the queue directly.
            get { return items; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(VirtualOperation item)
        {
            items.Add(item);
        }

        public VirtualOperationQueue Clone()
        {
            // The copy gets no QueueId, so it generates its own on first read instead of sharing
            // this queue's.
            VirtualOperationQueue queue = new VirtualOperationQueue();
            foreach(VirtualOperation item in items)
            {
                queue.Add((VirtualOperation)item.Clone());
            }
            return queue;
        }

        public void Clear()
        {
            foreach(VirtualOperation item in items)
            {
                item.Clear();
            }
            items.Clear();
        }
    }
}
