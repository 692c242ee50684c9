/*
 * Displays one chat line and hides or shows its text depending on whether its world position lies
 * inside a vertical band shared by all messages. The band is stored in statics, computed by the
 * first message that gets data. When a message is hidden, its text is replaced by blank lines as
 * tall as the real text; the height is measured by rendering the message into
 * GUIChat.TEXT_REFERENCE. Each instance rechecks its position once per _maxWaitTimeStamp seconds,
 * starting at a random offset.
 */
using System;
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class GUIChatMessage : MonoBehaviour
{
		private TextMeshProUGUI        _text;
	    private bool                   _showingTime = true;
		private bool                   _showing;
		private double                 _time;
		private string                 _msgTime;
	    private string                 _msg;
		private string                 _tempText;
	    public static DateTime         INITIAL_DATE;
	    private KeyValuePair<string, string>    _parameter;
		public static float            SCROLL_TOP_POS;
		public static float            SCROLL_BOT_POS;
		private float          _timestamp;
		public static string      COLOR_USER;
	    /// <summary>
	    /// Interval in seconds between the visibility checks in Update.
	    /// </summary>
	    private float          _maxWaitTimeStamp = 1;
	    /// <summary>
	    /// When set, setShow does nothing and the current visibility stays.
	    /// </summary>
	    private bool           _neverHide;
	    public static int      CHAR_PER_LINES = 71;

	    private ChatMessageInfo _message;
	    private TextFilter _filter;

	    private bool debug = false;
	    public bool _temp;

		void Awake()
		{
		    _parameter = new KeyValuePair<string, string>("<current>", string.Empty);
		    _text = GetComponentInChildren<TextMeshProUGUI>();
		}

	    public void init(TextFilter filter)
		{
		    _filter = filter;
		}

		
		public void updateData(ChatMessageInfo message, RectTransform _chatContent)
		{
		    _message = message;
		    // The band is computed only while SCROLL_TOP_POS is 0. For a container at world y 0
		    // with scale 1, the bottom is -200 and the top is 0 + 1000 + 200 = 1200.
		    if (SCROLL_TOP_POS == 0)
		    {
		        float padding = 200;
		        SCROLL_BOT_POS = _chatContent.position.y - padding;
		        SCROLL_TOP_POS = _chatContent.position.y + 10*100 * _chatContent.lossyScale.y + padding;
		    }
		    _time = Convert.ToDouble(message.timeStamp);
		    _showing = true;
		    // A random first delay between 0 and _maxWaitTimeStamp spreads the visibility checks
		    // of many messages across frames.
		    _timestamp = UnityEngine.Random.value* _maxWaitTimeStamp;
		    updateText();
		}

       

		/// <summary>
		/// Rebuilds the line only for visible messages: a localized time tag, the user name in
		/// COLOR_USER, then the message body, passed through the filter when one is set.
		/// </summary>
		public void updateText()
		{
		    checkIfShow();
		    if (!_showing)
		        return;

		    // The negated remainingTimeSec of the stored timestamp is formatted and put into the
		    // localized time text through the <current> placeholder.
		    _msgTime = TimeUtils.getTimeString(-SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(_time) ,false, 1);
		    _parameter = new KeyValuePair<string, string>("<current>", _msgTime);
		    _msgTime = TextModel.findByNameAndReplaceLbs(TID.TID_BATTLE_LOG_TIME_AGO, _parameter);
            _msg = "[" + _msgTime + "]";
		    _msg += "<#" + COLOR_USER + ">[" + _message.user + "]:</color> ";
            _msg += _message.message;
            if (_filter != null)
            {
                _msg = _filter.replaceBadWordsIfNecesary(_msg);
            }
             _text.text = _msg;
		   
		}
		public void setShow(bool show)
		{
		    if(_neverHide)
		        return;

		    _showing = show;
            replaceText(!show);
		}

	    /// <summary>
	    /// When hiding, the real text is rendered into the shared reference to count its lines, and
	    /// an equal number of newlines is shown instead. One plus lineCount - 1 gives 3 newlines
	    /// for a 3-line message.
	    /// </summary>
	    private void replaceText(bool replace)
	    {
	        if (replace)
	        {
	            _tempText = "\n";
	            GUIChat.TEXT_REFERENCE.text = _msg;
	            GUIChat.TEXT_REFERENCE.ForceMeshUpdate();
	            for (int i = GUIChat.TEXT_REFERENCE.textInfo.lineCount - 2; i >= 0; i--)
	            {
	                _tempText += "\n";
	            }
	            _text.text =  _tempText;
	        }
	        else
	        {
	             _text.text = _msg;
	        }
        }

	    private void delayedReplace()
	    {
	        _text.text = _tempText;
	    }

	   
        /// <summary>
        /// A hidden message is shown only when its y is strictly between the bottom and top bounds,
        /// and a shown message is hidden once it passes either bound.
        /// </summary>
        public void checkIfShow()
	    {
            if (!_showing)
            {
             
                if (transform.position.y < SCROLL_TOP_POS)
                {
                    if (transform.position.y > SCROLL_BOT_POS)
                    {
                        setShow(true);
                    }
                }
            }
            else
            {
                if (transform.position.y > SCROLL_TOP_POS || transform.position.y < SCROLL_BOT_POS)
                {
                    setShow(false);
                }
            }
        }

	    public void setNeverHide(bool neverHide)
	    {
	        _neverHide = neverHide;
	    }

	    void Update()
	    {
	        if (debug)
	        {
                _text.havePropertiesChanged = true;
            }
	        // Checks visibility every _maxWaitTimeStamp seconds rather than every frame.
	        _timestamp -= Time.deltaTime;
	        if (_timestamp <= 0)
	        {
	            checkIfShow();
	            _timestamp = _maxWaitTimeStamp;
	        }
	    }
	}
