/*
 * Keeps a list of detected items and stays linked to each one's Destroyed event while it is held.
 * A handler is added only when the base Add reports success, and it is removed on a successful
 * Remove. Empty and Clear detach the handlers from the first Count elements before the storage is
 * emptied.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Utils;

namespace DG.Gameplay
{
    public class DetectionItemArrayList : ArrayList<ItemBehaviour>
    {
        public DetectionItemArrayList(int size) : base(size)
        {
        
        }
        
        public override bool Add(ItemBehaviour element)
        {
            // Subscribing only after a successful base Add means a rejected add never leaves a
            // handler behind.
            if (base.Add(element))
            {
                if (element.DefensiveComponent != null)
                {
                    element.DefensiveComponent.Destroyed += DefensiveComponentDestroyed;
                }
                return true;
            }
            return false;
        }
        
        public override bool Remove(ItemBehaviour element)
        {
            if (base.Remove(element))
            {
                if (element.DefensiveComponent != null)
                {
                    element.DefensiveComponent.Destroyed -= DefensiveComponentDestroyed;
                }
                return true;
            }
            return false;
        }
        
        public override void Empty()
        {
            // Handlers are detached before base.Empty runs, while the elements are still in the
            // array.
            for (var i = 0; i < Count; i++)
            {
                if (elements[i].DefensiveComponent != null)
                {
                    elements[i].DefensiveComponent.Destroyed -= DefensiveComponentDestroyed;
                }
            }
            
            base.Empty();
        }
        
        public override void Clear()
        {
            for (var i = 0; i < Count; i++)
            {
                if (elements[i].DefensiveComponent != null)
                {
                    elements[i].DefensiveComponent.Destroyed -= DefensiveComponentDestroyed;
                }
            }
            
            // Unlike Empty, this zeroes the whole backing array up to Capacity itself instead of
            // calling the base Clear.
            Array.Clear(elements, 0, this.Capacity);
        }
        
        private void DefensiveComponentDestroyed(object sender, ItemEventArgs e)
        {
        
        } 
    }
}
