/*
 * Holds up to capacity key/value pairs and evicts the least recently used key. A linked list keeps
 * keys in most-recent-first order beside a dictionary of values; Add and Get move a key to the
 * front, and Add drops the tail key once the count exceeds capacity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Common.Extends;

namespace GALMEZA.Common
{
    public class LRUCache<K, V>
    {
        private int capacity;
        private System.Collections.Generic.LinkedList<K> list = new System.Collections.Generic.LinkedList<K>();
        private System.Collections.Generic.Dictionary<K, V> dic = new System.Collections.Generic.Dictionary<K, V>();

        public LRUCache(int capacity)
        {
            this.capacity = capacity;
        }

        public void Add(K key, V val)
        {
            list.Remove(key);
            list.AddFirst(key);
            dic.AddOrUpdate(key, val);
            if (list.Count > capacity)
            {
                // The tail is the least recently used key: with capacity 2, adding a, b, c evicts
                // a.
                dic.Remove(list.LastOrDefault());
                list.RemoveLast();
            }
        }

        public V Get(K key)
        {
            V val = default(V);
            // A missing key returns default(V) and leaves the order unchanged.
            if (list.Contains(key))
            {
                list.Remove(key);
                list.AddFirst(key);
                val = dic[key];
            }
            return val;
        }

        public bool Contains(K key)
        {
            // Unlike Get, this check does not move the key to the front.
            return list.Contains(key);
        }
    }
}
