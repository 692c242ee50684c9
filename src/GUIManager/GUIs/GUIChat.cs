/*
 * Drives an in-game chat panel with three states (hidden, half-open and full), switched by the
 * Return key, clickInButton and clickInHide, and animated through CCActionManager resize, move and
 * fade actions. init finds child objects by path, builds a ChatSystem and subscribes to its
 * connect and receive events. onChatConnected loads the history and onMessageReceive appends new
 * messages; both build pooled GUIChatMessage rows in createMessage and keep them in
 * _allChatGUIMessages, oldest first. _isOpen and _isFull hold the state, and hide-time cleanup is
 * deferred through the global time planner. An off-screen reference message supplies
 * TEXT_REFERENCE, which is used to filter characters before sending and lends its material to
 * every row.
 */
using Cocos2D;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GarnoVik.Loading;
using TMPro;

public class GUIChat : MonoBehaviour
{
    /// <summary>
    /// Text of the off-screen reference message created in init; being static it is shared, and
    /// OnDestroy destroys the message that owns it.
    /// </summary>
    public static TextMeshProUGUI TEXT_REFERENCE;

    public int  _fullSize;
    public int  _halfSize;
    /// <summary>
    /// Player name colour as six hex digits, built in init and published to
    /// GUIChatMessage.COLOR_USER.
    /// </summary>
    private string _rbgColorPlayerColor;
	public Color _playerNameColor;

	private GameObject          _bg;
    private GameObject          _openChat;
    private Image               _closeButton;
    private RectTransform       _chatContainer;
    private RectTransform       _chatBG;
    private InputField          _textInput;
    private Image               _sendButton;
    private GameObject          _scrollBar;
    private GameObject          _enableArea;
    private Transform           _list;
    private ScrollRect          _rectScroll;
    private ChatSystem          _chatSystem;
    public  TMP_FontAsset _font;
    private bool                _initialized;
    private TextFilter          _textFilter;
    /// <summary>
    /// Rows ordered oldest first: index 0 is the one dropped when the cap is passed, and the last
    /// index is the newest.
    /// </summary>
    private List<GUIChatMessage> _allChatGUIMessages;
    public int _maxCharacters;
    public int _maxChat;
    private int                 _botIndex;
    /// <summary>
    /// With _isOpen the state is encoded as closed (false, false), half (true, false) and full
    /// (true, true).
    /// </summary>
    private bool                _isFull;
    private bool                _isOpen;

    [Header("Movement Vars")]
    public float    _timeAnimation = 0.2f;
    public float    _distanceGoingDown = 0.2f;
    public float    _charBoxMoveUp = 0.2f;
    private int _topIndex = 20;
    /// <summary>
    /// How many of the newest rows showFull refreshes.
    /// </summary>
    private int _indexShowTime = 25;

    /// <summary>
    /// Font material taken from the reference text and assigned to every new row in createMessage.
    /// </summary>
    private Material _matTemp2;

    public void Start()
    {
        // init is public and is also guarded in onChatConnected; the flag keeps a second run from
        // creating another ChatSystem and subscribing twice.
        if (!_initialized)
        {
            init();
        }
    }

    public void init()
	{
	    _initialized = true;
	    _openChat = transform.Find("FullChat").gameObject;
	    _bg = transform.Find("BG").gameObject;
       
	    _bg.SetActive(false);
        _rectScroll = transform.Find("FullChat/ChatContent").GetComponent<ScrollRect>();
        _textInput = transform.Find("FullChat/InputField").GetComponent<InputField>();
        _sendButton = transform.Find("FullChat/SendButton").GetComponent<Image>();
        _closeButton = transform.Find("FullChat/ChatBg/ReduceChat/ReduceChatGraphic/Arrow").GetComponent<Image>();
        _textInput.characterLimit = _maxCharacters;
        _textInput.shouldHideMobileInput = true;

	    _list = transform.Find("FullChat/ChatContent/List");
	    _scrollBar = transform.Find("FullChat/ChatContent/Scrollbar").gameObject;
	    _chatContainer = transform.Find("FullChat/ChatContent").GetComponent<RectTransform>();
        _chatBG = transform.Find("FullChat/ChatBg").GetComponent<RectTransform>();
        _enableArea = transform.Find("FullChat/EnableArea").gameObject;
        float r = _playerNameColor.r;
        float g = _playerNameColor.g;
        float b = _playerNameColor.b;
        // Channels are scaled to 0–255 and truncated, e.g. (1, 0.5, 0) gives 255, 127, 0, which
        // the next step formats as "FF7F00".
        byte r2 = (byte)(r*255);
        byte g2 = (byte)(g*255);
        byte b2 = (byte)(b*255);

        _rbgColorPlayerColor = r2.ToString("X2") + g2.ToString("X2") + b2.ToString("X2");
        GUIChatMessage.COLOR_USER = _rbgColorPlayerColor;
        _allChatGUIMessages = new List<GUIChatMessage>();
        _chatSystem = new ChatSystem(_font);
        // The row list is created before subscribing because both handlers add to it.
        _chatSystem.OnChatMessageReceived += onMessageReceive;
        _chatSystem.OnChatConnected += onChatConnected;
        // Starts in the closed state: the panel slides down and hideAllDelayed is scheduled.
        hideAll();
        
        initTextBox();
       
        // The reference row is parked 500 units down and parented to the panel rather than the
        // list, so it never appears among rows; it is sized like a row, list width minus 40 by 42.
        GUIChatMessage guiChatMessage = (PoolSystem.guiChatMessagesPrefabPool.newObject()).GetComponent<GUIChatMessage>();
        guiChatMessage.transform.position = Vector3.up * -500;
        guiChatMessage.transform.SetParent(transform);

        
        float width = _list.GetComponent<RectTransform>().rect.width - 40;
        guiChatMessage.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 42);
        TEXT_REFERENCE = guiChatMessage.GetComponentInChildren<TextMeshProUGUI>();
        
        _matTemp2 = TEXT_REFERENCE.fontSharedMaterial;
        _textFilter = new TextFilter();
    }
    public void initTextBox()
    {
    }

    private void Update()
    {
        // Return steps forward: closed opens half, half opens full, and full sends the typed text.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (!_isOpen)
                showHalf(true);
            else if (!_isFull)
                showFull();
            else
                clickInSend();
        }
        if (_isFull)
        {
            checkShowMessages();
        }
    }



    public void clickInSend()
	{
		if (string.IsNullOrEmpty(_textInput.text))
		    return;
		// Characters the reference font cannot draw are replaced with spaces, as are double
		// quotes, before the text goes to sendMessage.
		var textToClear = _textInput.text;

	    List<char> notSupported = null;
	    TEXT_REFERENCE.font.HasCharacters(textToClear, out notSupported);
        for (int i = notSupported.Count - 1; i >= 0; i--)
        {
            textToClear = textToClear.Replace(notSupported[i],' ');
        }
        textToClear = textToClear.Replace('"', ' ');
        _chatSystem.sendMessage(textToClear);
	    _textInput.text = string.Empty;
        _textInput.DeactivateInputField();
        activateInput();
    }

    GUIChatMessage createMessage(ChatMessageInfo messageInfo)
    {

        // SetParent keeps world transforms by default, so local scale is reset to one after moving
        // the row under the list.
        GUIChatMessage guiChatMessage = (PoolSystem.guiChatMessagesPrefabPool.newObject()).GetComponent<GUIChatMessage>();
        guiChatMessage.init(_textFilter); 
        guiChatMessage.updateData(messageInfo, _chatContainer);
        
        guiChatMessage.transform.SetParent(_list);
        guiChatMessage.transform.localScale = Vector3.one;
        TextMeshProUGUI text = guiChatMessage.GetComponentInChildren<TextMeshProUGUI>(true);

        text.fontSharedMaterial = _matTemp2;
        return guiChatMessage;

    }

    public void test()
    {
        Debug.Log("adsf");
    }
    private void onChatConnected( List<ChatMessageInfo> listMessages)
    {
        if (!_initialized)
        {
            init();
        }
        // Only the last nine rows start visible because of the test i > Count - 10: with 20
        // messages, indices 11–19 are shown and 0–10 hidden.
        for (int i = 0; i < listMessages.Count; i++)
        {
            GUIChatMessage guiChatMessage = createMessage(listMessages[i]);
            if (i > listMessages.Count - 10)
            {
                guiChatMessage.setShow(true);
               
            }
            else
            {
                guiChatMessage.setShow(false);
            }
            _allChatGUIMessages.Add(guiChatMessage);
        }
    }


    public void onMessageReceive(ChatMessageInfo message)
    {
        // Live messages are always shown and appended as the newest row.
        GUIChatMessage guiChatMessage = createMessage(message);

        guiChatMessage.setShow(true);
        
        _allChatGUIMessages.Add(guiChatMessage);

        // Each message that takes the count past _maxChat returns the single oldest row to the
        // pool.
        if (_allChatGUIMessages.Count > _maxChat)
        {
            PoolSystem.guiChatMessagesPrefabPool.free(_allChatGUIMessages[0].gameObject);
            _allChatGUIMessages.RemoveAt(0);
        }

    }

    public void activateInput()
    {
    }

    /// <summary>
    /// Grows the container to _fullSize and the background to _fullSize + 120 only when they are
    /// smaller, lifts the container by _charBoxMoveUp, fades in the input and send button, and
    /// marks the chat open and full.
    /// </summary>
    public void showFull()
    {
        if (!_scrollBar.activeSelf)
            _scrollBar.SetActive(true);
        if(!_bg.activeSelf)
            _bg.SetActive(true);

        if (_chatContainer.sizeDelta.y < _fullSize)
        {
            Singleton<CCActionManager>.Instance.AddAction(new CCResizeTo(_timeAnimation, _chatContainer.sizeDelta.x, _fullSize),_chatContainer);
        }
        if(_chatBG.sizeDelta.y < _fullSize + 100)
        {
            Singleton<CCActionManager>.Instance.AddAction(new CCResizeTo(_timeAnimation, _chatBG.sizeDelta.x, _fullSize + 120), _chatBG);
        }


        // The lift is scaled by the container's world y scale; showHalf(false) moves it back by
        // the same amount.
        Singleton<CCActionManager>.Instance.AddAction(new CCMoveBy(_timeAnimation, Vector2.up * _charBoxMoveUp * _chatContainer.transform.lossyScale.y), _chatContainer);
       
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0, 1), _textInput.GetComponent<CanvasGroup>());
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0, 1), _sendButton.GetComponent<CanvasGroup>());

        if (_enableArea.activeSelf)
            _enableArea.SetActive(false);

        activateInput();
        _textInput.image.color = new Color(1, 1, 1, 1); 
        _sendButton.color = new Color(1, 1, 1, 1);

        _isFull = true;
        // Walks back from the newest row for at most _indexShowTime rows: with 30 rows, len is 29
        // and indices 29 down to 5 are refreshed; with fewer than 25, all are.
        int len = _allChatGUIMessages.Count - 1;
        for(int i = 0; i < _allChatGUIMessages.Count; i++)
        if (i < _indexShowTime)
        {

            _allChatGUIMessages[len - i].updateText();
        }
        _isOpen = true;

        // The pop-up flag is set here and cleared by showHalf.
        Singleton<GUIManager>.Instance.setSomePopUpOpen(true);
    }

   
    /// <summary>
    /// fromDown true comes from hidden and slides the whole panel up by _distanceGoingDown, undoing
    /// hideAll's slide; false shrinks from full to _halfSize, drops the container if it was lifted
    /// and fades out the input and send button.
    /// </summary>
    public void showHalf(bool fromDown)
    {
        if (_scrollBar.activeSelf)
            _scrollBar.SetActive(false);
        if(!_chatContainer.gameObject.activeSelf)
            _chatContainer.gameObject.SetActive(true);


        if (fromDown)
        {
            Singleton<CCActionManager>.Instance.AddAction(new CCMoveBy(_timeAnimation, Vector2.up * _distanceGoingDown * _openChat.transform.lossyScale.y), _openChat.transform);

        }
        else if (_chatContainer.sizeDelta.y > _halfSize)
        {
            Singleton<CCActionManager>.Instance.AddAction(new CCResizeTo(_timeAnimation, _chatContainer.sizeDelta.x, _halfSize), _chatContainer);
            if(_chatContainer.localPosition.y != 0)
                Singleton<CCActionManager>.Instance.AddAction(new CCMoveBy(_timeAnimation, -Vector2.up * _charBoxMoveUp * _chatContainer.transform.lossyScale.y), _chatContainer);

            Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1, 0), _textInput.GetComponent<CanvasGroup>());
            Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1, 0), _sendButton.GetComponent<CanvasGroup>());

        }
        // The background shrinks when taller than _halfSize + 100 and targets _halfSize.
        if (_chatBG.sizeDelta.y > _halfSize + 100)
        {
            Singleton<CCActionManager>.Instance.AddAction(new CCResizeTo(_timeAnimation, _chatBG.sizeDelta.x, _halfSize), _chatBG);
           
        }

        if (!_enableArea.activeSelf)
            _enableArea.SetActive(true);
        if (_bg.activeSelf)
            _bg.SetActive(false);

        // Scrolls to the bottom, where the newest rows are.
        _rectScroll.verticalNormalizedPosition = 0;

        // Input and send button are drawn at half alpha here; showFull restores full alpha.
        _textInput.image.color = new Color(1, 1, 1, 0.5f); ;
        _sendButton.color = new Color(1, 1, 1, 0.5f); ;
        _isFull = false;

        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish(new Battle(showHalfDelayed)), _timeAnimation);

        _closeButton.sprite = SpriteCache.Instance.getGUISprite("gui_chat_arrow");
        _isOpen = true;
        Singleton<GUIManager>.Instance.setSomePopUpOpen(false);

        // Shows the newest 15 rows: i is len - 15 and rows with j above it are shown, e.g. 20 rows
        // give len 19, i 4, rows 5–19; older rows keep their current visibility.
        int len = _allChatGUIMessages.Count - 1;
        for (int i = len - 15, j = len; j >= 0; j--)
        {
            if (j <= i)
            {
            }
            else
            {
                _allChatGUIMessages[j].setShow(true);
            }
        }
    }

    private void showHalfDelayed()
    {
        for (int i = 0; i < _allChatGUIMessages.Count; i++)
            if(i < _indexShowTime)
            {
            
        }
    }

    /// <summary>
    /// Slides the panel down, clears the overlays and marks it closed; deactivating the container
    /// and swapping the icon wait for hideAllDelayed.
    /// </summary>
    public void hideAll()
    {
        if (_scrollBar.activeSelf)
            _scrollBar.SetActive(false);

        
        Singleton<CCActionManager>.Instance.AddAction(new CCMoveBy(_timeAnimation, -Vector2.up * _distanceGoingDown * _openChat.transform.lossyScale.y), _openChat.transform);

        if (_bg.activeSelf)
            _bg.SetActive(false);
        

        if (_enableArea.activeSelf)
            _enableArea.SetActive(false);

        _isFull = false;

        // hideAllDelayed is run through the time planner with _timeAnimation as its timing, so the
        // container is switched off once the slide can finish.
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish(new Battle(hideAllDelayed)), _timeAnimation);
        _isOpen = false;
    }

    void hideAllDelayed()
    {
       
            if (_chatContainer.gameObject.activeSelf)
                _chatContainer.gameObject.SetActive(false);

        _closeButton.sprite = SpriteCache.Instance.getGUISprite("gui_chat_bubble_icon");
    }

    /// <summary>
    /// Closed opens half from below, full shrinks to half, and half hides.
    /// </summary>
    public void clickInButton()
    {
        if (!_isOpen)
        {
            showHalf(true);
        }
        else
        {
            if (_isFull)
            {
                showHalf(false);
            }
            else
            {
                hideAll();
            }
        }
    }

    /// <summary>
    /// Runs every frame in full mode, letting each row decide its own visibility, newest first.
    /// </summary>
    private void checkShowMessages()
    {
            int len = _allChatGUIMessages.Count -1;
        for (int i = len; i >= 0; i--)
        {
            _allChatGUIMessages[i].checkIfShow();
        }
    }

    /// <summary>
    /// The enable area is active only in half mode (showHalf sets it, showFull and hideAll clear
    /// it), so half hides; otherwise full shrinks to half and closed slides up to half.
    /// </summary>
    public void clickInHide()
    {
        if (_enableArea.activeSelf)
        {
            hideAll();
        }
        else
        {
            showHalf(!_isFull);
        }
    }

    void OnDestroy()
    {
        // Teardown is skipped while reloading or quitting.
        if (StartGameFlow.reLoading || GameApplication.quitting)
            return;
        _chatSystem.onGameFinish();
        _chatSystem.OnChatMessageReceived -= onMessageReceive;
        _chatSystem.OnChatConnected -= onChatConnected;
        // Rows are returned to the pool only if it still exists.
        if (PoolSystem.guiChatMessagesPrefabPool != null)
        {
            for (int i = _allChatGUIMessages.Count - 1; i >= 0; i--)
            {
                PoolSystem.guiChatMessagesPrefabPool.free(_allChatGUIMessages[i].gameObject);
            }
        }
        _allChatGUIMessages.Clear();
        if (TEXT_REFERENCE != null)
        {
            // The reference message is found as the parent of TEXT_REFERENCE and destroyed.
            GUIChatMessage guiChatMessage = TEXT_REFERENCE.GetComponentInParent<GUIChatMessage>();
            if (guiChatMessage!=null)
            {
                GameObject.Destroy(guiChatMessage.gameObject);
            }
           
           
        }
       

    }

    public TextFilter getTextFilter()
    {
        return _textFilter;
    }

}
