/*
 * Plays a one-time help sequence of talk events for a given key and records in PlayerPrefs that it
 * has been seen. A caller uses the static PlaySimpleHelp, which builds a manager and its
 * EventManager from prefabs and then hands off to the instance method. The instance method either
 * tears both objects down at once for a key that was already seen, or picks an event list from
 * SimpleHelpEvent and runs it as a coroutine. The same key string both selects the event list and
 * names the PlayerPrefs entry. Once the sequence ends, the manager destroys itself and its
 * EventManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GALTETOR.DataModels;
using GALTETOR.Play;

namespace GALTETOR.Pages
{
    public class SimpleHelpManager : MonoBehaviour
    {
        /// <summary>
        /// Prefab for the EventManager that plays the talk events; it is read from the
        /// SimpleHelpManager prefab loaded from Resources.
        /// </summary>
        [SerializeField]
        GameObject _eventManagerPrefab;

        /// <summary>
        /// Assigned by the static PlaySimpleHelp before the instance method runs; both the instance
        /// method and the enumerator use it without a null check.
        /// </summary>
        EventManager _eventManager; 
        
        /// <summary>
        /// Faded in while the help plays and faded out before teardown.
        /// </summary>
        [SerializeField]
        UIPanel _tapColliderPanel;

        /// <summary>
        /// obj is passed to Create for both the manager and the EventManager. The returned
        /// coroutine runs on the new manager, so a caller can yield on it to wait until the help is
        /// finished.
        /// </summary>
        public static Coroutine PlaySimpleHelp(MonoBehaviour obj, string key)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/Other/SimpleHelpManager");

            var m = obj.Create<SimpleHelpManager>(prefab);

            //eventManager
            m._eventManager = obj.Create<EventManager>(m._eventManagerPrefab);
            // The EventManager's skip button is hidden, so it is not shown while help plays.
            m._eventManager.SkipButton.gameObject.SetActive(false);

            return m.PlaySimpleHelp(key);
        }

        public Coroutine PlaySimpleHelp(string key)
        {
            // An already visited key returns a coroutine that ends at once, so callers can still
            // yield on the result; the manager and its EventManager go at once too.
            if (IsVisited(key))
            {
                Destroy(_eventManager.gameObject);
                Destroy(gameObject);
                return StartCoroutine(NullCoroutine());
            }

            //show tap collider
            TweenAlpha.Begin(_tapColliderPanel.gameObject,0.0f, 1.0f);

            // A key that matches none of these cases leaves events null, and the null is passed on
            // to the enumerator unchanged.
            List<EventModel> events = null;
            switch(key)
            {
            case SimpleHelpTypeKey.MainMenu: events = SimpleHelpEvent.MainMenu(); break;
            case SimpleHelpTypeKey.FloorEdit: events = SimpleHelpEvent.FloorEdit(); break;
            case SimpleHelpTypeKey.SceneEdit: events = SimpleHelpEvent.SceneEdit(); break;
            case SimpleHelpTypeKey.TownEdit: events = SimpleHelpEvent.TownEdit(); break;
            case SimpleHelpTypeKey.Database: events = SimpleHelpEvent.Database(); break;
            // DungeonEdit and PostProduct map to methods with different names, Dungeon and
            // PostCreatorWeb.
            case SimpleHelpTypeKey.DungeonEdit: events = SimpleHelpEvent.Dungeon(); break;
            case SimpleHelpTypeKey.SaveNotice: events = SimpleHelpEvent.SaveNotice(); break;
            case SimpleHelpTypeKey.PostProduct: events = SimpleHelpEvent.PostCreatorWeb(); break;
            }

            return StartCoroutine(PlaySimpleHelpEnumerator(events, key));
        }

        IEnumerator PlaySimpleHelpEnumerator(List<EventModel> events, string key)
        {
            // A half-second pause after the tap collider panel appears, before the first talk
            // event.
            yield return new WaitForSeconds(0.5f);

            yield return _eventManager.EventProcess(events);

            //hide tap collider
            TweenAlpha.Begin(_tapColliderPanel.gameObject,0.2f, 0.0f);
            
            // Waits out the 0.2 s fade so the panel is transparent before the objects are
            // destroyed.
            yield return new WaitForSeconds(0.2f);           

            // The key is marked only after the whole sequence has played. If the coroutine stops
            // early, for example because the object is destroyed, the help plays again on the next
            // call.
            SetVisited(key, true);

            Destroy(_eventManager.gameObject);
            Destroy(gameObject);
        }

        IEnumerator NullCoroutine()
        {
            yield break;
        }

        public static bool IsVisited(string key)
        {
            // GetInt returns 0 for a key that was never set, so every key starts as not visited;
            // any stored value other than 1 also counts as not visited.
            return PlayerPrefs.GetInt(key) == 1;
        }

        public static void SetVisited(string key, bool flag)
        {
            // Passing false writes 0, which makes the help play again on the next call.
            PlayerPrefs.SetInt(key, flag ? 1 : 0);
        }
    }

    /// <summary>
    /// Each constant is both a switch label in PlaySimpleHelp and the PlayerPrefs key for its
    /// visited flag, so changing a value makes that help play again for players who have already
    /// seen it.
    /// </summary>
    public class SimpleHelpTypeKey
    {
        public const string MainMenu = "MainMenu";        
        public const string FloorEdit = "FloorEdit";
        public const string SceneEdit = "SceneEdit";
        public const string TownEdit = "TownEdit";
        public const string Database = "Database";
        public const string DungeonEdit = "DungeonEdit";
        public const string SaveNotice = "SaveNotice";
        public const string PostProduct = "PostProduct";
    }

    /// <summary>
    /// Builds the talk sequences. Each entry takes its text from UL.G by a resource key and wraps
    /// it with TalkMock; list order is the order the lines are shown.
    /// </summary>
    public class SimpleHelpEvent
    {
        public static List<EventModel> MainMenu()
        {
            return new List<EventModel>(){
                TalkMock(UL.G("Simple_Help_MainMenu1")),
                TalkMock(UL.G("Simple_Help_MainMenu2")),
                TalkMock(UL.G("Simple_Help_MainMenu3")),
                TalkMock(UL.G("Simple_Help_MainMenu4")),
            };
        }

        public static List<EventModel> FloorEdit()
        {
            return new List<EventModel>(){
                TalkMock(UL.G("Simple_Help_Floor1")),
                TalkMock(UL.G("Simple_Help_Floor2")),
                TalkMock(UL.G("Simple_Help_Floor3")),
            };
        }

        public static List<EventModel> TownEdit()
        {
            return new List<EventModel>(){
                TalkMock(UL.G("Simple_Help_Town1")),
                TalkMock(UL.G("Simple_Help_Town2")),
                TalkMock(UL.G("Simple_Help_Town3")),
                TalkMock(UL.G("Simple_Help_Town4")),
            };
        }

        public static List<EventModel> SceneEdit()
        {
            return new List<EventModel>() {
                TalkMock(UL.G("Simple_Help_Scene1")),
                TalkMock(UL.G("Simple_Help_Scene2")),
                TalkMock(UL.G("Simple_Help_Scene3")),
                TalkMock(UL.G("Simple_Help_Scene4")),
            };
        }

        public static List<EventModel> Database()
        {
            return new List<EventModel>() {
                TalkMock(UL.G("Simple_Help_Database1")),
                TalkMock(UL.G("Simple_Help_Database2")),
            };
        }

        public static List<EventModel> Dungeon()
        {
            // The second line is a format string that is filled with two further UL.G texts as
            // format arguments 0 and 1.
            return new List<EventModel>() {
                TalkMock(UL.G("Simple_Help_Dungeon1")),
                TalkMock(string.Format(UL.G("Simple_Help_Dungeon2"), UL.G("Default_Dungeon_Beginer"), UL.G("Default_Dungeon_Dragon"))),
            };
        }

        public static List<EventModel> SaveNotice()
        {
            return new List<EventModel>(){
                TalkMock(UL.G("Simple_Help_Save_Notice1")),
                TalkMock(UL.G("Simple_Help_Save_Notice2")),
                TalkMock(UL.G("Simple_Help_Save_Notice3")),
            };
        }

        public static List<EventModel> PostCreatorWeb()
        {
            return new List<EventModel>(){
                TalkMock(UL.G("Simple_Help_Post1")),
                TalkMock(UL.G("Simple_Help_Post2")),
                TalkMock(UL.G("Simple_Help_Post3")),
            };
        }

        /// <summary>
        /// Wraps text in a talk command with face id 1234 on the right side and EnterFloor timing;
        /// every help line shares these fixed values.
        /// </summary>
        static EventModel TalkMock(string text)
        {
            return new EventModel()
            {
                Command = new GALTETOR.DataModels.Command()
                {
                    Talk = new GALTETOR.DataModels.Event_Talk()
                    {
                        Text = text,
                        FaceId = 1234,
                        FaceSide = GALTETOR.DataModels.FaceSide.Right,
                    },
                },
                EventTiming = EventTiming.EnterFloor,
            };
        }
    }
}
