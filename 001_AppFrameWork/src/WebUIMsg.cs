/*
 * Plain data carriers for a popup in the web UI and the user's answer to it. WebUIMessage holds
 * the popup's text, WinForms-style buttons, icon and default button, optional text box and combo
 * entries, timer, and custom inputs. WebUIMessageReply carries back the pressed button, the typed
 * text, the chosen combo value, and the custom input values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AppFrameWork {
    public class WebUIMessage {
        public int Index;
        public bool HasInput;
        public bool IsValid;
        public string Title;
        public string Message;
        public bool IsAutoClosePopUp = false;
        public bool shouldTextBoxBeAdded = false;
        public MessageBoxButtons Buttons;
        public MessageBoxIcon Icon;
        public MessageBoxDefaultButton DefaultButton;
        public string ImageName;
        public List<string> ComboBoxEntries;
        public int timer = -1; 
        public bool enableTimerOKButton = false; 
        public bool enableCustomUserInputs = false;
        /// <summary>
        /// This dictionary starts out empty and never null, so code can add entries without
        /// creating it first.
        /// </summary>
        public Dictionary<string, string> customInputValues = new Dictionary<string, string>();
        public string backgroundColor = "";
        public bool IsAppModeAPI;
        public HostState AppState;
    }

    public class WebUIMessageReply {
        public ResponseButton ResponseButton;
        public string UserTextBoxInput;
        public string SelectedComboBoxValue;
        /// <summary>
        /// A new reply starts with HasResponse false, so it counts as unanswered until this is set.
        /// </summary>
        public bool HasResponse = false;
        public Dictionary<string, string> customInputValues = new Dictionary<string, string>();
    }
}
