/*
 * Collects messages raised by registered messengers, possibly on other threads, into a locked list
 * and replays them on Unity's main thread through the InternalMessage event. AddMessenger hooks
 * the handler that queues a message and sets hasMessage; the Tick coroutine started in Awake
 * drains the list every quarter second, in arrival order, and clears the flag. getInstance throws
 * until some Awake has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnityMessengerService : MonoBehaviour {

	public static UnityMessengerService getInstance() {	

		if (_instance == null) {

			throw new System.Exception("failed to start messenger - you need an instance");
		}

		return _instance;
	}  


	public event ObtaNo.BMInternalMessageEvent InternalMessage;
	private struct MessageStruct {
		public ObtaNo.BMInternalMessenger sender;
		public string opName;
		public object[] parameters;
	}
	private List<MessageStruct> MessageList;
	private readonly object messageLock = new object();
	
	private static ObtaNo.Util.Logging.ILogger logger = ObtaNo.Util.Logging.LoggerFactory.GetLogger("UDPNetConnection");

	protected bool running = true;
	protected static UnityMessengerService _instance = null;

	public static volatile bool hasMessage;

	protected void Awake(){
		MessageList = new List<MessageStruct>();	
		_instance = this;
		running = true;
		StartCoroutine("Tick");

	}

	protected IEnumerator Tick(){
		

		while(running) {
			yield return new WaitForSeconds(.25f);
			
			lock (messageLock) {

				if (MessageList.Count > 0) {
					
					Debug.Log("reading the message");	
					int MessageListCount = MessageList.Count;
					// The count is taken before the loop, so a message queued by a handler during
					// this pass stays in the list until the next tick.
					for(int i=0; i<MessageListCount; i++) {
						
						MessageStruct messageStruct = MessageList[0];
						
						
						Debug.Log("SENDING MESG: " +messageStruct.opName);
						if (InternalMessage != null) InternalMessage(messageStruct.sender, messageStruct.opName, messageStruct.parameters);
						MessageList.RemoveAt(0);
					}
				}

				// Cleared on every tick, even when nothing was queued.
				hasMessage = false;
			}
		}
		
	}


	protected void OnApplicationQuit(){
		this.running = false;
	}





	public void AddMessenger(ObtaNo.BMInternalMessenger messenger){
		messenger.BMInternalMessage += messenger_BMInternalMessage;
	}


	private void messenger_BMInternalMessage (ObtaNo.BMInternalMessenger sender, string messageId, params object[] parameters)
	{
		MessageStruct message = new MessageStruct();
		message.opName = messageId;
		message.parameters = parameters;
		message.sender = sender;
		lock(messageLock) {
			MessageList.Add(message);
			hasMessage = true;
		}
	}



}
