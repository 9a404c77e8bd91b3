/*
 * Declares StateModel, a serializable class with no members.
 */
using System;

namespace GALTETOR.DataModels
{
    [Serializable]
    public class StateModel
    {
    }
}
