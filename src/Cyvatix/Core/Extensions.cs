/*
 * Provides extension helpers: SafeInvoke overloads call an event handler or Action only when it is
 * non-null, so an empty invocation list does nothing instead of throwing, and Move shifts a list
 * element to another position.
 */
using System;
using System.Collections.Generic;

namespace Cyvatix.Core {
    public static class Extensions {

        /// <summary>
        /// This overload takes any EventArgs subtype T and passes it on as the plain EventArgs of a
        /// non-generic handler.
        /// </summary>
        public static void SafeInvoke<T> ( this EventHandler eventHandler, object sender, T e ) where T : EventArgs {
            var caught = eventHandler;
            if ( caught != null ) {
                eventHandler.Invoke ( sender, e );
            }
        }

        public static void SafeInvoke<T> ( this EventHandler<T> eventHandler, object sender, T e ) where T : EventArgs {
            var caught = eventHandler;
            if ( caught != null ) {
                eventHandler.Invoke ( sender, e );
            }
        }

        public static void SafeInvoke ( this Action action ) {
            var catched = action;
            if ( catched != null ) {
                action ();
            }
        }

        public static void SafeInvoke<T> ( this Action<T> action, T obj ) {
            var catched = action;
            if ( catched != null ) {
                action ( obj );
            }
        }

        public static void SafeInvoke<T1, T2> ( this Action<T1, T2> action, T1 obj1, T2 obj2 ) {
            var catched = action;
            if ( catched != null ) {
                action ( obj1, obj2 );
            }
        }

        /// <summary>
        /// Removes the item first, so newIndex counts positions in the shortened list: [a,b,c] with
        /// Move(0,2) gives [b,c], then inserts a at index 2, giving [b,c,a]. Equal indices return
        /// at once, and indices outside the list throw from List.
        /// </summary>
        public static void Move<T> ( this List<T> list, int oldIndex, int newIndex ) {
            if ( oldIndex == newIndex ) {
                return;
            }
            var old = list[oldIndex];
            list.RemoveAt ( oldIndex );
            list.Insert ( newIndex, old );
        }
    }
}
