using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	#region Events and Delegates
	/// <summary>
	/// Delegate for handling MessageReceived events.
	/// 
	/// This is supposed to be async/parallel. So make sure you don't do ANY inter-process-communication
	/// inside an event-handler - it will always throw an exception, to guarantee that.
	/// If you do something like that, the result might be a dead-lock.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", Justification = "Event is exported to COM")]
	public delegate void IpcMessageReceivedEventHandler(object sender, ISimpleIpcEventArgs eventArguments);
	#endregion

	/// <summary>
	/// Sends messages to all other processes.
	/// </summary>
	public interface ISimpleBroadcast
	{
		/// <summary>
		/// Broadcast a message to all other processes
		/// </summary>
		void Broadcast(SimpleIpcMessage message);
	}

	/// <summary>
	/// Inter-process-communication Interface. Better: A persistent messaging queue.
	/// 
	/// Real interprocess communication is ridiculous hell on earth - which is materially spoken awfully 
	/// slow. Winsock, RPC and co are piping bytes between processes - marshalling and unmarshalling to 
	/// do ... the only fail-safe way to do that in the Microsoft world.
	/// 
	/// SimpleIpc can be done a lot easier and faster: Using ather channels ... see options of Named Pipes and 
	/// Shared Memory. Get a globally unique id, prefix it by the type of IPC-Channel you want to use, and 
	/// everybody that uses that exact string to create the channel, directly talks with each other - persistent 
	/// messaging as well as servers and clients are not needed. Because they are complicated and slow, use persistent
	/// messaging queues, it is easier, faster and provides sessions. It also offers two locators - one which is used
	/// to look up messate queues = servers, the other ... clients.
	/// 
	/// This is a IPC-Channel. You create it using the proper IPC-Channel type and a channel-id/name, and you 
	/// get one - sending messages through it, send them to all other receivers of other processes. Make sure you use 
	/// a 'good name' - process identifier will work, something like 'MyCompany-MyProduct-MyChannel' might not.
	/// 
	/// Usage:
	/// 
	///		SimpleIpcNamespace.Create(SimpleIpcNamespace.IpcChannelType.SharedMemory,"HansWurst");
	/// 
	/// creates an instance, which is capable of sending and receiving messages to all processes, that created the
	/// same instance.
	/// 
	/// The created instance can be used to connect an eventhandler, you can process or broadcast synchronous messages,
	/// which will be delivered to the other instances.
	/// </summary>
	[Guid("E70963CD-2AFE-423F-A2A9-2EE163FAF855")]
	[ComVisible(true)]
	public interface ISimpleIpc : IDisposable
	{
		/// <summary>
		/// Broadcast a message to all other processes
		/// </summary>
		void Broadcast(SimpleIpcMessage message);

		/// <summary>
		/// Sign up an event handler that is fired when a message is received.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "Handler needs to be accessible from COM")]
		event IpcMessageReceivedEventHandler MessageReceived;

		/// <summary>
		/// Get the id of the sending process.
		/// </summary>
		int SenderId { get; }

		/// <summary>
		/// Channel name. Every instance of SimpleIpc with the same name can talk to each other.
		/// </summary>
		string ChannelName { get; }
	}

	/// <summary>
	/// Event args for receiving a message.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "It is actually an event arg but just as interface for exporting to COM")]
	[Guid("FBE61C6A-8040-4F6A-AB21-5174C9EFD92E")]
	[ComVisible(true)]
	public interface ISimpleIpcEventArgs
	{
		/// <summary>
		/// Get the id of the sending process.
		/// </summary>
		int SenderId { get; }

		/// <summary>
		/// The received message
		/// </summary>
		SimpleIpcMessage Message { get; }

		/// <summary>
		/// Channel id on which message was received.
		/// </summary>
		Guid ChannelId { get; }
	}

	/// <summary>
	/// IPC events
	/// </summary>
	[SuppressMessage("Microsoft.Interoperability", "CA1412:MarkComSourceInterfacesAsIDispatch", Justification = "Seems to be false alarm because Dual is also Dispatch.")]
	[Guid("0EBD4998-48AA-47AA-BE05-10E0A2C6A536")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISimpleIpcEvents
	{
		/// <summary>
		/// Event occured.
		/// </summary>
		/// <param name="sender">Sender of the event - can always be safely casted to a SharedData object</param>
		/// <param name="args">Type an id of the new event</param>
		void MessageReceived(Object sender, ISimpleIpcEventArgs args);
	}
}
