/*
 * Serializable containers for a project's scenes: an opening and an ending, each holding its own
 * ordered list of events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GALTETOR.DataModels
{
    [Serializable]
	public class SceneModel
	{
        public OpeningModel Opening;
        public EndingModel Ending;
	}

    [Serializable]
    public class OpeningModel
    {
        public List<EventModel> OpeningEvents;
    }

    [Serializable]
    public class EndingModel
    {
        public List<EventModel> EndingEvents;
    }
}
