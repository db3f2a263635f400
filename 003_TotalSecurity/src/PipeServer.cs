/*
 * Runs a background thread that repeatedly creates a named pipe, waits for one client, writes the
 * current payload string to it with BinaryFormatter, then cuts the connection and starts over. The
 * pipe name and payload should be set before StartServer. The payload is read again for each
 * connection, so a later SetPayload changes what the next client receives. Exceptions are logged
 * and the loop goes on.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Threading;
using TotalSecurityEngine.Base;

public sealed class PipeServer
{
	string pipeName = string.Empty;
	string payload = string.Empty;
	/// <summary>
	/// Replaced with a new unset event on every loop pass, so a reference taken earlier never sees
	/// later signals.
	/// </summary>
	public ManualResetEvent ConnectedEvent = null;

	public PipeServer()
	{

	}

	internal string GetPipeName()
	{
		return pipeName;
	}

	internal void SetPipeName(string sProper)
	{
		pipeName = sProper;
	}

	internal string GetPayload()
	{
		return payload;
	}

	internal void SetPayload(string sVal)
	{
		payload = sVal;
	}

	internal void StartServer()
	{
		try
		{
			Thread secondThread = new Thread(RunServerLoop);
			secondThread.Name = "cServerPipe";
			// A background thread does not keep the process alive once foreground threads end.
			secondThread.IsBackground = true;
			secondThread.Start();
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("Exception | cServerPipe | StartServer |  ", ex);
		}
	}
	void RunServerLoop()
	{
		while (true)
		{
			try
			{
				ConnectedEvent = new System.Threading.ManualResetEvent(false);
				ConnectedEvent.Reset();

				PipeSecurity _pipeSecurity = new PipeSecurity();

				// Any account may read and write the pipe, and the current user gets full control
				// below.
				PipeAccessRule _pipeAccessRule = new PipeAccessRule("Everyone", PipeAccessRights.ReadWrite | PipeAccessRights.Synchronize, AccessControlType.Allow);

				_pipeSecurity.AddAccessRule(_pipeAccessRule);

				using (WindowsIdentity _currentIdentity = WindowsIdentity.GetCurrent())
				{
					_pipeSecurity.AddAccessRule(new PipeAccessRule(_currentIdentity.User, PipeAccessRights.FullControl, AccessControlType.Allow));
				}

				// Allows up to ten server instances under this name, with 40-byte in and out
				// buffers.
				NamedPipeServerStream _DataPipeServer = new NamedPipeServerStream(pipeName,
					PipeDirection.InOut, 10, PipeTransmissionMode.Byte,
					PipeOptions.Asynchronous, 40, 40, _pipeSecurity);

				_DataPipeServer.WaitForConnection();

				try
				{
					if (_DataPipeServer.IsConnected == true)
					{
						RegionCatalog.Logger.LogInfo("Success | Start Server : Connected | " + GetPayload());

						try
						{
							IFormatter ioFormatter = new BinaryFormatter();
							ioFormatter.Context = new StreamingContext(StreamingContextStates.All);
							ioFormatter.Serialize(_DataPipeServer, GetPayload());

							// Gives the client three seconds to read the serialized string before
							// the connection is cut.
							Thread.Sleep(3000);

							_DataPipeServer.Disconnect();

							_DataPipeServer.Close();
						}
						catch (Exception ex)
						{
							RegionCatalog.Logger.LogError("Exception | cServerPipe | SendMessageToPipeAndGetResponse |: ", ex);
							// Frees this instance, so a failed send doesn't use up one of the ten.
							_DataPipeServer.Close();
						}
						// Starts the next pass, which builds a fresh instance for the next client.
						continue;
					}
					else
					{
						_DataPipeServer.Disconnect();
						_DataPipeServer.Close();
						_DataPipeServer = null;

						// The replacement waits for another client, and the next loop pass then
						// creates yet another instance.
						_DataPipeServer = new NamedPipeServerStream(pipeName,
							PipeDirection.InOut, 10, PipeTransmissionMode.Byte,
							PipeOptions.Asynchronous, 40, 40, _pipeSecurity);

						_DataPipeServer.WaitForConnection();
					}


				}
				catch (Exception ex)
				{
					// This is the only place the event is signalled, so waiters learn of a failed
					// connection pass.
					ConnectedEvent.Set();
					RegionCatalog.Logger.LogError("Exception (Start Server :: DoRead): ", ex);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("Exception | cServerPipe | DoRead() |  ", ex);
			}
		}
	}
}
