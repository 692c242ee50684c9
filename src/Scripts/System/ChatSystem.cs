/*
 * Connects the in-game chat to the shared socket client. Once the socket is connected, it
 * registers handlers for chat-connection and chat-message events and sends ChatOpened. The first
 * connection reply carries the message history, which is raised through OnChatConnected before
 * that handler unsubscribes itself. Each live message has any characters the font lacks swapped
 * for spaces, is stored, and is raised through OnChatMessageReceived. onGameFinish clears the
 * stored messages and removes the socket handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Game;
using GarnoVik.Loading;
using SocketIO;
using SimpleJSON;
using TMPro;

public class ChatSystem
{
    public delegate void MessageReceived(ChatMessageInfo newMessage);
    public delegate void ChatConnected(List<ChatMessageInfo> listMessages);

    public const string CHAT_MESSAGE_MSG = "msg";
    public const string CHAT_MESSAGE_TIME = "time";
    public const string CHAT_MESSAGE_USER = "name";
    public const string CHAT_MESSAGE_MSGS = "msgs";

    public event MessageReceived OnChatMessageReceived;
    public event ChatConnected OnChatConnected;

    GameClientSocket _socketClient;
    List<ChatMessageInfo> _chatMessages;
    TMP_FontAsset _font;
    /// <summary>
    /// This keeps socket handlers from being registered twice when the connection callback fires
    /// again.
    /// </summary>
    bool _alreadyOn;
    public ChatSystem(TMP_FontAsset font)
    {
        _chatMessages = new List<ChatMessageInfo>();
        _font = font;
        initSocketChat();
    }

    void initSocketChat()
    {
        _socketClient = Client.getSocketClientSingleton();
        // Already connected means setup happens now; otherwise it waits for the socket-state
        // callback.
        if (_socketClient.IsConnected == true)
            onConnectSocket(true);
        else
            Client.registerOnSocketStateChanded(onConnectSocket);
    }

    void onConnectSocket(bool connected)
    {
        if (_alreadyOn == false)
        {
            _socketClient.On(CMD.ChatConnection.ToString(), onChatConnected);
            _socketClient.On(CMD.ChatMessage.ToString(), onMessageReceive);
            _alreadyOn = true;
        }
        // ChatOpened is sent on every call, even when the handlers were already registered.
        Client.emitCmd(CMD.ChatOpened);
    }

    public void sendMessage(string message)
    {
        Dictionary<string, string> aux = new Dictionary<string, string>();
        aux.Add(CHAT_MESSAGE_MSG, message);
        // The payload holds the text, the current time in seconds and the sender name, serialised
        // as a JSON object.
        aux.Add(CHAT_MESSAGE_TIME, GlobalTimePlanner.Instance.nowSec().ToString());
        aux.Add(CHAT_MESSAGE_USER, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName());
        JSONObject j = new JSONObject(aux);
        Client.emitCmd(CMD.ChatMessage, j.ToString());
    }

    void onChatConnected(SocketIOEvent socketMsg)
    {
        // The history arrives as an array under "msgs" and is re-parsed with SimpleJSON.
        JSONArray chatMessages = JSONNode.Parse(socketMsg.data.GetField(CHAT_MESSAGE_MSGS).ToString()).AsArray;
        List<ChatMessageInfo> listMessages = new List<ChatMessageInfo>();

        for (int i = 0; i < chatMessages.Count; i++)
        {
            JSONNode chatMessage = chatMessages[i];
            ChatMessageInfo cmi = new ChatMessageInfo(Convert.ToDouble(chatMessage[CHAT_MESSAGE_TIME].Value), chatMessage[CHAT_MESSAGE_USER].Value, chatMessage[CHAT_MESSAGE_MSG].Value);
            listMessages.Add(cmi);
        }

        if (OnChatConnected != null)
            OnChatConnected(listMessages);

        // Only the first history reply is handled; _alreadyOn stays true, so onConnectSocket does
        // not register this handler again.
        _socketClient.Off(CMD.ChatConnection.ToString(), onChatConnected);
    }

    void onMessageReceive(SocketIOEvent socketMsg)
    {
        ChatMessageInfo newMessage = new ChatMessageInfo(Convert.ToDouble(socketMsg.data.GetField(CHAT_MESSAGE_TIME).str), socketMsg.data.GetField(CHAT_MESSAGE_USER).str, socketMsg.data.GetField(CHAT_MESSAGE_MSG).str);

        // Avoid show chars that the font don't have
        List<char> charsMissing;
        // Each missing character is replaced everywhere by a space, so a message with two
        // unsupported characters keeps its length.
        if (_font.HasCharacters(newMessage.message, out charsMissing) == false)
        {
            for (int i = charsMissing.Count - 1; i >= 0; i--)
            {
                newMessage.message = newMessage.message.Replace(charsMissing[i], ' ');
            }
        }
        // _chatMessages holds only live messages, not the history delivered by onChatConnected.
        _chatMessages.Add(newMessage);

        if (OnChatMessageReceived != null)
            OnChatMessageReceived(newMessage);
    }

    internal void onGameFinish()
    {
        _chatMessages.Clear();

        // The socket-state callback is unregistered only when StartGameFlow exists and is not
        // reloading.
        if (Singleton<StartGameFlow>.Instance != null && StartGameFlow.reLoading == false)
        {
            Client.unRegisterOnSocketStateChanded(onConnectSocket);
        }
        _socketClient.Off(CMD.ChatMessage.ToString(), onMessageReceive);
        _socketClient.Off(CMD.ChatConnection.ToString(), onChatConnected);
    }
}

/// <summary>
/// Holds one chat entry: time in seconds, sender name and text, which ChatSystem may rewrite to fit
/// the font.
/// </summary>
public class ChatMessageInfo
{
    public double timeStamp;
    public string user;
    public string message;

    public ChatMessageInfo(double newTimeStamp, string newUser, string newMessage)
    {
        timeStamp = newTimeStamp;
        user = newUser;
        message = newMessage;
    }
}
