/*
 * Supplies localized label arrays for the event editor's pickers, and single-label lookups that
 * index those arrays by enum value. Every call builds a fresh array and localizes it at that
 * moment, so the labels follow the current language. The lookups and EventCommandNames only work
 * while each enum's numeric values run from zero in the same order as its array.
 */
namespace GALTETOR.DataModels
{
    /// <summary>
    /// Labels for the event editor's pickers. Each array is in the order of its enum, because the
    /// pickers cast the chosen index to the enum.
    /// </summary>
    public static class TextHelper
    {
        public static string[] EventTimingTexts()
        {
            return new string[]
            {
                UILocalize.GetLocalizedString("Event_Timing_EnterFloor"),
                UILocalize.GetLocalizedString("Event_Timing_ExitFloor")
            };
        }

        public static string EventTimingText(EventTiming t)
        {
            // A timing whose numeric value is two or more falls outside the two-entry array and
            // throws IndexOutOfRangeException.
            return EventTimingTexts()[(int)t];
        }

        public static string[] NumberOfExecuteTexts()
        {
            return new string[]
            {
                UILocalize.GetLocalizedString("Event_Number_Of_Execution_Once"),
                UILocalize.GetLocalizedString("Event_Number_Of_Execution_Many")
            };
        }

        public static string NumberOfExecuteText(NumberOfExecution n)
        {
            return NumberOfExecuteTexts()[(int)n];
        }

        public static string[] EventCommandTexts()
        {
            return new string[]
            {
                UILocalize.GetLocalizedString("Event_Command_Talk"),
                UILocalize.GetLocalizedString("Event_Command_Message"),
                UILocalize.GetLocalizedString("Event_Command_Picture"),
                UILocalize.GetLocalizedString("Event_Command_Item"),
                UILocalize.GetLocalizedString("Event_Command_Status"),
                UILocalize.GetLocalizedString("Event_Command_Shop")
            };
        }

        /// <summary>
        /// The command kind at a position of EventCommandTexts().
        /// </summary>
        public static CommandName EventCommandNames(int index)
        {
            // There is no range check: an index past the last label, such as 6, gives a
            // CommandName value that has no label here.
            return (CommandName)index;
        }

        public static string EventNameText(CommandName c)
        {
            // Talk through Shop must have the values 0 to 5 for this lookup. Message, for
            // instance, must be 1 to get its label.
            return EventCommandTexts()[(int)c];
        }

        public static string[] ParameterTexts()
        {
            return new string[]
            {
                UILocalize.GetLocalizedString("Event_Command_Status_Parameter_HpMax"),
                UILocalize.GetLocalizedString("Event_Command_Status_Parameter_Atk"),
                UILocalize.GetLocalizedString("Event_Command_Status_Parameter_Def"),
                UILocalize.GetLocalizedString("Event_Command_Status_Parameter_Agi"),
                UILocalize.GetLocalizedString("Event_Command_Status_Parameter_Wis")
            };
        }
    }
}
