/*
 * Keeps outgoing server requests in arrival order and stamps each one with a sequence number in
 * its ScriptVars.checkSeq. The head id counts messages removed from the front, and the tail id is
 * the number the next queued message will get. The queued messages therefore hold the numbers from
 * head through tail minus one. QueuedServerMessageClass carries one request's parameters and a
 * response event that fires once and is then cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class QueuedServerMessageClass
{
    public delegate void ServerResponseEventHandler(object sender, ServerResponseEventArgs e);
    /// <summary>
    /// Listeners attached here are dropped after one FireServerResponse, so they have to be
    /// attached again each time the message is reused.
    /// </summary>
    public event ServerResponseEventHandler ServerResponseForQueuedMessage;

    private URLVariables _scriptVars;
    private string _corePhpName;
    private string _coreEventName;
    private string _appendKeyStr;
    private string _rootUrl;
    private bool _priority = false;
    private int _creationTime = 0;

    public QueuedServerMessageClass(URLVariables inScriptVars, string inCorePhpName, string inCoreEventName, string inAppendKeyStr = null, string inRootUrl = null, bool inPriority = false, int inTimeStamp = 0)
    {
        _scriptVars = inScriptVars;
        _corePhpName = inCorePhpName;
        _coreEventName = inCoreEventName;
        _appendKeyStr = inAppendKeyStr;
        _rootUrl = inRootUrl;
        _priority = inPriority;
        _creationTime = inTimeStamp;
    }

    public URLVariables ScriptVars { get { return _scriptVars; } }
    public string CorePhpName { get { return _corePhpName; } }
    public string CoreEventName { get { return _coreEventName; } }
    public string AppendKeyStr { get { return _appendKeyStr; } }
    public string RootUrl { get { return _rootUrl; } }
    public bool Priority { get { return _priority; } }
    public int CreationTime { get { return _creationTime; } }

    public void FireServerResponse(URLVariables data)
    {
        if (ServerResponseForQueuedMessage != null)
        {
            // The event name gets a "ServerResponse" prefix, e.g. core event "Login" becomes
            // "ServerResponseLogin".
            ServerResponseForQueuedMessage(this, new ServerResponseEventArgs("ServerResponse" + _coreEventName, data));
        }
        // Reset message handling to prep for next use
        ServerResponseForQueuedMessage = null;
    }

}

public class ServerMessageQueueClass
{
    private readonly List<QueuedServerMessageClass> _messageQueue;

    private string _debugName;
    private uint _headSequenceId;
    private uint _nextTailSequenceId;

    public ServerMessageQueueClass()
    {
        _messageQueue = new List<QueuedServerMessageClass>();
        _debugName = string.Empty;
        _headSequenceId = 0;
        _nextTailSequenceId = 0;
    }

    public void QueueMessage(QueuedServerMessageClass inMessage)
    {
        // ScriptVars must be non-null. From an empty start, messages A and B get 0 and 1, which
        // leaves the tail at 2.
        inMessage.ScriptVars.checkSeq = _nextTailSequenceId;
        _nextTailSequenceId++;      //!< Increment Tail ID
        _messageQueue.Add(inMessage);
    }

    public void RemoveFirstQueuedMessage()
    {
        // The head advances only with a message removed, so it never passes the next tail id.
        if (_messageQueue.Count > 0)
        {
            _headSequenceId++;          //!< Increment Head ID
            _messageQueue.RemoveAt(0);
        }
    }

    public void ResetMessageQueue()
    {
        _messageQueue.Clear();
        // Numbering restarts at the head: with head 1 and tail 3, clearing sets the tail to 1, so
        // the next message is stamped 1 again.
        _nextTailSequenceId = _headSequenceId;
    }

    public void ResetSequenceId(uint newSequenceId)
    {
        _headSequenceId = newSequenceId;

        // Renumbers the queue in order from the new id: with newSequenceId 10 and two messages,
        // they get 10 and 11 and the tail becomes 12.
        for (uint requestIndex = 0; requestIndex < _messageQueue.Count; requestIndex++)
        {
            var queuedServerMessage = _messageQueue[(int)requestIndex];
            if (queuedServerMessage != null)
            {
                queuedServerMessage.ScriptVars.checkSeq = newSequenceId + requestIndex;
            }
        }

        _nextTailSequenceId = newSequenceId + (uint)_messageQueue.Count;
    }

    public bool HaveMessageOfType(string inPhpName)
    {
        for (int i = 0; i < _messageQueue.Count; i++)
        {
            var msg = _messageQueue[i];
            if ((msg != null) && (msg.CorePhpName == inPhpName))
            {
                return true;
            }
        }

        return false;
    }

    public List<QueuedServerMessageClass> Messages
    {
        // Returns the live list, so adding or removing through it skips the sequence stamping and
        // the head counting.
        get { return _messageQueue; }
    }

    public QueuedServerMessageClass FirstQueuedMessage
    {
        get
        {
            if (_messageQueue.Count > 0)
            {
                return _messageQueue[0];
            }
            else
            {
                return null;
            }
        }
    }

    public bool IsEmpty
    {
        get { return (_messageQueue.Count == 0); }
    }

    public int QueuedMessagesCount
    {
        get { return _messageQueue.Count; }
    }

    public uint SequenceId
    {
        get { return _headSequenceId; }
    }

    public string DebugName
    {
        set { _debugName = value; }
    }

    public string DebugString
    {
        get
        {
            // Gives e.g. "Main queued:Login,Save" for two queued messages.
            string retStr = _debugName + " queued:";

            for (int i = 0; i < _messageQueue.Count; ++i)
            {
                if (i > 0) retStr += ",";
                retStr += _messageQueue[i].CoreEventName;
            }

            return retStr;
        }
    }
}
