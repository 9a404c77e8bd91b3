/*
 * Connects NGUI buttons to Kamcord recording. The record button fades a dialog in, close fades it
 * out, the toggle starts or stops recording, and the show-last button opens Kamcord's view.
 * SetState keeps the title, toggle label and lamp in step with recording. recordingStartedAt is
 * set when recording starts and read by FinishRecording to put the video length in its title. The
 * show-last button is hidden while recording and shown again after it stops, with the table relaid
 * out each time.
 */
using System;
using UnityEngine;

namespace GALTETOR.Views
{
    public class KamcordObject : MonoBehaviour
    {
        [SerializeField]
        private UIButton _recordButton;
        [SerializeField]
        private UISprite _recordingLamp;
        [SerializeField]
        private UIPanel _dialogPanel;

        [SerializeField]
        private UILabel _titleLabel;
        [SerializeField]
        private UITable _table;
        [SerializeField]
        private UIButton _recordToggleButton;
        [SerializeField]
        private UIButton _showLastButton;
        [SerializeField]
        private UIButton _closeButton;
        
        private DateTime recordingStartedAt;
        
        private void Start()
        {
            EventDelegate.Add(_recordButton.onClick, delegate
            {
                ShowDialog(true);
            });
            EventDelegate.Add(_closeButton.onClick, delegate
            {
                ShowDialog(false);
            });
            EventDelegate.Add(_recordToggleButton.onClick, delegate
            {
                // Asks Kamcord whether it is recording instead of keeping a local flag, so the
                // toggle follows the actual state.
                if (Kamcord.IsRecording())
                {
                    Kamcord.StopRecording();
                    // Runs after StopRecording, so the title and metadata go to the recording just
                    // stopped; SetState(false) then restores the idle labels.
                    FinishRecording();
                    SetState(false);
                }
                else
                {
                    Kamcord.StartRecording();
                    recordingStartedAt = DateTime.Now;
                    
                    SetState(true);
                }
            });
            EventDelegate.Add(_showLastButton.onClick, delegate
            {
                Kamcord.ShowView();
            });
        }
        
        private void ShowDialog(bool b)
        {
            // The panel is faded over 0.3 s, not deactivated. The labels are refreshed only when
            // opening.
            TweenAlpha.Begin(_dialogPanel.gameObject, 0.3f, b ? 1f : 0f);
            if (b) SetState(Kamcord.IsRecording());
        }

        private void SetState(bool s)
        {
            // The stopped branch leaves the show-last button as it is; FinishRecording is what
            // shows it again.
            if (!s)
            {
                _titleLabel.text = UILocalize.GetLocalizedString("Kamcord_Title");
                _recordToggleButton.transform.Find("Label").GetComponent<UILabel>().text = UILocalize.GetLocalizedString("Kamcord_Start");
            }
            else
            {
                _titleLabel.text = UILocalize.GetLocalizedString("Kamcord_Recording");
                _recordToggleButton.transform.Find("Label").GetComponent<UILabel>().text = UILocalize.GetLocalizedString("Kamcord_Stop");
                _showLastButton.gameObject.SetActive(false);
                // Hiding a child changes the table's layout, so it is repositioned at once.
                _table.Reposition();
            }

            _recordingLamp.gameObject.SetActive(s);
        }

        private void FinishRecording()
        {
            //Add title with the length of the video
            var elapsedTime = (DateTime.Now - recordingStartedAt).TotalSeconds;
            // F2 rounds to two decimals; 12.345 seconds becomes "12.35 sec" after the localized
            // prefix.
            String title = UILocalize.GetLocalizedString("Kamcord_Video") + " - " + elapsedTime.ToString("F2") + " sec";
            
            Kamcord.SetVideoTitle (title);
            
            // Add metadata to the current recording
            Kamcord.KCMetadata metadata1 = new Kamcord.KCMetadata("key1", "value1");
            // Entries carry a string, an int and a double value; the single-argument form has a
            // key only.
            Kamcord.KCMetadata metadata2 = new Kamcord.KCMetadata("key2", 42);
            Kamcord.KCMetadata metadata3 = new Kamcord.KCMetadata("key3", 31.0);
            Kamcord.KCMetadata metadata4 = new Kamcord.KCMetadata("sometag");
            Kamcord.AddMetadataToVideo(metadata1);
            Kamcord.AddMetadataToVideo(metadata2);
            Kamcord.AddMetadataToVideo(metadata3);
            Kamcord.AddMetadataToVideo(metadata4); // Tags

            // The table is repositioned again because reactivating the button changes its layout.
            _showLastButton.gameObject.SetActive(true);
            _table.Reposition();
        }
    }
}
