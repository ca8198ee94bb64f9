/*
 * Runs queued enumerators cooperatively. Each StartCoroutine call advances every queued enumerator
 * one step and drops the ones that have finished.
 */
using System.Collections;
using System.Collections.Generic;

namespace CaldaNix
{
    internal class OrangeCoroutine
    {
        private static List<IEnumerator> coroutineList = new List<IEnumerator>();

        public static void StartCoroutine()
        {
            for (int i = 0; i < coroutineList.Count; )
            {
                // The index advances only when the item stays, because RemoveAt shifts the next
                // item into slot i.
                if (!coroutineList[i].MoveNext()) coroutineList.RemoveAt(i);
                else ++i;
            }
        }
        public static void AddCoroutine(IEnumerator enumFunc)
        {
            coroutineList.Add(enumFunc);
        }
    }
}
