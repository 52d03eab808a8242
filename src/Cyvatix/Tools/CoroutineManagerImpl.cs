using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

namespace Cyvatix.Tools
{
	/// <summary>
	/// Расширенный менеджер сопрограмм.
	/// </summary>
	/// <remarks>
	/// Отличается поведением при попытке запуска сопрограммы с уже используемым ключом.
	/// Как следствие, необходимо всегда проверять на успешный запуск перед работой с результатами.
	/// </remarks>
	public class CoroutineManagerImpl : MonoBehaviour
	{
		#region Приватные переменные

		/// <summary>
		/// Maps names to their running handles. A null value means the name is reserved while its
		/// routine is being started.
		/// </summary>
		private Dictionary<string, Coroutine> m_coroutineDictionary = new Dictionary<string, Coroutine>();

		#endregion

		#region Публичные методы доступа

		/// <summary>
		/// Определяет, выполняется ли сопрограмма 'coroutine'.
		/// </summary>
		/// <param name="coroutine">Сопрограмма.</param>
		/// <returns>Результат проверки.</returns>
		public bool IsCoroutineLaunched(Coroutine coroutine)
		{
			// A null handle never counts as launched, because a reserved entry's null value is
			// indistinguishable from no match.
			return FindCoroutineWrapper(coroutine) != null;
		}

		/// <summary>
		/// Определяет, выполняется ли сопрограмма 'name'.
		/// </summary>
		/// <param name="name">Имя сопрограммы.</param>
		/// <returns>Результат проверки.</returns>
		public bool IsCoroutineLaunched(string name)
		{
			return FindCoroutineWrapper(name) != null;
		}

		#endregion

		#region Публичные методы управления

		/// <summary>
		/// Запустить корутину.
		/// </summary>
		/// <param name="routine">Корутина.</param>
		/// <returns>Корутина.</returns>
		public Coroutine LaunchCoroutine(IEnumerator routine)
		{
			// Unnamed launches are not recorded, so they cannot be found or stopped by name.
			return StartCoroutine(routine);
		}

		/// <summary>
		/// Запустить корутину под заданным именем.
		/// </summary>
		/// <param name="name">Имя корутины.</param>
		/// <param name="routine">Корутина</param>
		/// <returns></returns>
		public Coroutine LaunchCoroutine(string name, IEnumerator routine, Action onCompleteAction = null)
		{
			// An empty or null name falls back to an untracked launch, and onCompleteAction is
			// ignored in that case.
			if (string.IsNullOrEmpty(name))
			{
				return LaunchCoroutine(routine);
			}

			if (IsCoroutineLaunched(name))
			{
				Debug.LogErrorFormat("Сопрограмма с именем '{0}' уже запущена.", name);
				return null;
			}

			// This catches a name that is reserved but has no handle yet, for example a routine
			// relaunching its own name during its first step.
			if(m_coroutineDictionary.ContainsKey(name))
			{
				Debug.LogError($"Сопрограмма с именем {name} добавлена в очередь");
				return null;
			}

			// Имя занято до запуска: сопрограмма, завершившаяся на первом шаге, уже удалила его.
			m_coroutineDictionary.Add(name, null);

			Coroutine coroutine = StartCoroutine(Wait(name, routine, onCompleteAction));

			// Store the handle only if the name is still held. Otherwise a routine that already
			// finished would stay registered forever.
			if (m_coroutineDictionary.ContainsKey(name))
			{
				m_coroutineDictionary[name] = coroutine;
			}

			return coroutine;
		}

		/// <summary>
		/// Остановка корутины.
		/// </summary>
		/// <param name="coroutine">Корутина.</param>
		public void TerminateCoroutine(Coroutine coroutine)
		{
			StopCoroutine(coroutine);

			// With no match, FirstOrDefault yields a default pair whose key is null, so nothing is
			// removed.
			string name = m_coroutineDictionary.FirstOrDefault(kv => kv.Value == coroutine).Key;

			if (!string.IsNullOrEmpty(name))
			{
				m_coroutineDictionary.Remove(name);
			}
		}

		/// <summary>
		/// Остановка конкретной корутины
		/// </summary>
		/// <param name="name">Имя корутины.</param>
		public void TerminateCoroutine(string name)
		{
			// A name that is reserved but has no handle yet is neither stopped nor removed.
			Coroutine coroutine = FindCoroutineWrapper(name);

			if (coroutine != null)
			{
				StopCoroutine(coroutine);

				m_coroutineDictionary.Remove(name);
			}
		}

		#endregion

		#region Приватные методы поиска

		/// <summary>
		/// Поиск корутины по имени.
		/// </summary>
		/// <param name="name">Имя корутины.</param>
		/// <returns>Корутина.</returns>
		private Coroutine FindCoroutineWrapper(string name)
		{
			// A null name makes ContainsKey throw ArgumentNullException.
			if (!m_coroutineDictionary.ContainsKey(name))
			{
				return null;
			}

			return m_coroutineDictionary[name];
		}

		/// <summary>
		/// Поиск корутины.
		/// </summary>
		/// <param name="coroutine">Корутина.</param>
		/// <returns>Идентификатор.</returns>
		private Coroutine FindCoroutineWrapper(Coroutine coroutine)
		{
			return m_coroutineDictionary.FirstOrDefault(kv => kv.Value == coroutine).Value;
		}

		#endregion

		#region Приватные методы Unity

		/// <summary>
		/// Drives the caller's routine step by step, so the name can be released when it ends. A
		/// stopped routine never reaches the cleanup or the callback.
		/// </summary>
		private IEnumerator Wait(string name, IEnumerator routine, Action onCompleteAction = null)
		{
			while (routine.MoveNext())
			{
				yield return routine.Current;
			}

			// The name is released before the callback, so the callback may relaunch under the
			// same name.
			if(m_coroutineDictionary.ContainsKey(name))
			{
				m_coroutineDictionary.Remove(name);
			}

			if (onCompleteAction != null)
            {
				onCompleteAction();
            }

			yield break;
		}

		#endregion
	}
}
