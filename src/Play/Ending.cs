/*
 * Plays the ending events: creates an EventManager from its prefab under the parent object, waits
 * 0.3 seconds, then runs the list, returning the coroutine so that a caller can yield until it
 * finishes.
 */
using UnityEngine;
using System.Collections;
using GALTETOR.DataModels;
using System.Collections.Generic;

namespace GALTETOR.Play
{
	public class Ending : MonoBehaviour
	{
		[SerializeField]
		private GameObject _eventManagerPrefab;

		private EventManager _eventManager;

		public Coroutine EndingProcess(List<EventModel> e)
		{
			return StartCoroutine(EndingProcessIterator(e));
		}

		private IEnumerator EndingProcessIterator(List<EventModel> e)
		{
			_eventManager = this.Create<EventManager>(transform.parent.gameObject, _eventManagerPrefab);
			yield return new WaitForSeconds(0.3f);
			yield return _eventManager.EventProcess(e);
		}
	}
}
