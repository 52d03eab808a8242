/*
 * Runs enqueued iterator routines one after another through a single polling loop. Construction
 * starts that loop once through CoroutineManager.LaunchCoroutine. Enqueue only appends, and the
 * loop takes the oldest routine, launches it and waits for it before taking the next. When the
 * queue is empty the loop checks again every 0.1 seconds, so a newly enqueued routine can wait up
 * to that long before it starts.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Cyvatix.Tools
{
	/// <summary>
	/// Очередь корутин.
	/// </summary>
	public class CoroutineQueue
	{
		#region Приватные переменные

		/// <summary>
		/// Created on first use by RoutineQueue rather than here.
		/// </summary>
		private Queue<IEnumerator> m_routineQueue;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Конструктор.
		/// </summary>
		public CoroutineQueue()
		{
			// Each instance starts its own runner as soon as it is constructed.
			StartUpdateCoroutine();
		}

		#endregion

		#region Приватные свойства

		/// <summary>
		/// Очередь корутин.
		/// </summary>
        private Queue<IEnumerator> RoutineQueue
        {
            get
            {
                if (m_routineQueue == null)
                {
                    m_routineQueue = new Queue<IEnumerator>();
                }

                return m_routineQueue;
            }
        }

		#endregion

		#region Свойства

		/// <summary>
		/// Корутина обновления.
		/// </summary>
        private Coroutine UpdateCoroutine { get; set; }

		#endregion

		#region Публичные методы

		/// <summary>
		/// Метод положит корутину в очередь.
		/// </summary>
		/// <param name="routine">Корутина.</param>
        public void Enqueue(IEnumerator routine)
        {
            RoutineQueue.Enqueue(routine);
        }

		/// <summary>
		/// Метод получения корутины из очереди.
		/// </summary>
		/// <returns>Корутину.</returns>
        public IEnumerator Deueue()
        {
            // Throws InvalidOperationException on an empty queue, and a routine taken here is
            // never run by the update loop.
            IEnumerator routine = RoutineQueue.Dequeue();

            return routine;
        }

		#endregion

		#region Приватные методы

		/// <summary>
		/// Метод запуска корутины обновления.
		/// </summary>
		private void StartUpdateCoroutine()
        {
            // The guard keeps one update loop per instance.
            if (UpdateCoroutine == null)
            {
                UpdateCoroutine = CoroutineManager.LaunchCoroutine(Update());
            }
        }

		#endregion

		#region Корутины

		/// <summary>
		/// Корутина обновления.
		/// </summary>
		/// <returns></returns>
        private IEnumerator Update()
        {
            while (true)
            {
                if (RoutineQueue.Count > 0)
                {
                    IEnumerator l_routine = RoutineQueue.Dequeue();

                    // Yielding the handle returned for the launched routine makes this loop resume
                    // only after that routine ends, which keeps the queue strictly in order.
                    yield return CoroutineManager.LaunchCoroutine(l_routine);
                }
                else
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

		#endregion
    }

}
