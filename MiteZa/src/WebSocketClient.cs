/*
 * Wraps one ClientWebSocket for a fixed URI, sending and receiving UTF-8 text and reporting
 * connection events through four handler lists. Connect opens the socket, raises connected, then
 * starts ReceiveLoop without awaiting it, so incoming frames are handled in the background while
 * callers use SendText. ReceiveLoop joins fragmented text messages and answers a server close, and
 * Disconnect closes from this side. Both close paths check and set the closing flag under
 * syncRoot, so only the first one to reach it sends a close and raises disconnected.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

internal sealed class WebSocketClient
{
    /// <summary>
    /// Created once in the constructor; nothing here replaces it after a close.
    /// </summary>
    private ClientWebSocket webSocket;
    private readonly object syncRoot = new object();
    /// <summary>
    /// Set by whichever close path runs first and never cleared.
    /// </summary>
    private bool closing;
    private Uri uri;
    private Action<string> messageReceived;
    private Action connected;
    private Action disconnected;
    private Action<string> error;
    public WebSocketClient(string url)
    {
        uri = new Uri(url);
        webSocket = new ClientWebSocket();
    }

    /// <summary>
    /// Lock-free add: builds a combined delegate from the value read and publishes it with
    /// CompareExchange only if no other thread changed the field meanwhile, otherwise retries with
    /// the newer value. The other Add and Remove methods repeat this pattern.
    /// </summary>
    public void AddMessageReceived(Action<string> handler)
    {
        Action<string> action = this.messageReceived;
        Action<string> action2;
        do
        {
            action2 = action;
            Action<string> value = (Action<string>)Delegate.Combine(action2, handler);
            action = Interlocked.CompareExchange(ref this.messageReceived, value, action2);
        }
        while (action != action2);
    }

    /// <summary>
    /// Removing a handler that was never added leaves the list unchanged; removing the last one
    /// sets the field to null, which the ?.Invoke calls allow.
    /// </summary>
    public void RemoveMessageReceived(Action<string> handler)
    {
        Action<string> action = this.messageReceived;
        Action<string> action2;
        do
        {
            action2 = action;
            Action<string> value = (Action<string>)Delegate.Remove(action2, handler);
            action = Interlocked.CompareExchange(ref this.messageReceived, value, action2);
        }
        while (action != action2);
    }

    public void AddConnected(Action handler)
    {
        Action action = this.connected;
        Action action2;
        do
        {
            action2 = action;
            Action value = (Action)Delegate.Combine(action2, handler);
            action = Interlocked.CompareExchange(ref this.connected, value, action2);
        }
        while (action != action2);
    }

    public void RemoveConnected(Action handler)
    {
        Action action = this.connected;
        Action action2;
        do
        {
            action2 = action;
            Action value = (Action)Delegate.Remove(action2, handler);
            action = Interlocked.CompareExchange(ref this.connected, value, action2);
        }
        while (action != action2);
    }

    public void AddDisconnected(Action handler)
    {
        Action action = this.disconnected;
        Action action2;
        do
        {
            action2 = action;
            Action value = (Action)Delegate.Combine(action2, handler);
            action = Interlocked.CompareExchange(ref this.disconnected, value, action2);
        }
        while (action != action2);
    }

    public void RemoveDisconnected(Action handler)
    {
        Action action = this.disconnected;
        Action action2;
        do
        {
            action2 = action;
            Action value = (Action)Delegate.Remove(action2, handler);
            action = Interlocked.CompareExchange(ref this.disconnected, value, action2);
        }
        while (action != action2);
    }

    public void AddError(Action<string> handler)
    {
        Action<string> action = this.error;
        Action<string> action2;
        do
        {
            action2 = action;
            Action<string> value = (Action<string>)Delegate.Combine(action2, handler);
            action = Interlocked.CompareExchange(ref this.error, value, action2);
        }
        while (action != action2);
    }

    public void RemoveError(Action<string> handler)
    {
        Action<string> action = this.error;
        Action<string> action2;
        do
        {
            action2 = action;
            Action<string> value = (Action<string>)Delegate.Remove(action2, handler);
            action = Interlocked.CompareExchange(ref this.error, value, action2);
        }
        while (action != action2);
    }
    /// <summary>
    /// ConnectAsync failures reach the caller before connected is raised; the receive loop is
    /// discarded, so its failures arrive only through the error handlers.
    /// </summary>
    public async Task Connect()
    {
        await webSocket.ConnectAsync(uri, CancellationToken.None);
        connected?.Invoke();
        _ = ReceiveLoop();
    }

    public async Task SendText(string text)
    {
        // Sending on a socket that is not Open is skipped silently instead of throwing.
        if (webSocket.State != WebSocketState.Open)
        {
            return;
        }

        byte[] buffer = Encoding.UTF8.GetBytes(text);
        await webSocket.SendAsync(new ArraySegment<byte>(buffer), WebSocketMessageType.Text, endOfMessage: true, CancellationToken.None);
    }

    private async Task ReceiveLoop()
    {
        // The 1024-byte buffer is reused for every read, so a longer message arrives in pieces,
        // for example 2500 bytes as reads of 1024, 1024 and 452.
        byte[] buffer = new byte[1024];
        try
        {
            while (webSocket.State == WebSocketState.Open)
            {
                var result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Text)
                {
                    // Chunks are decoded only after EndOfMessage, so a UTF-8 character split
                    // across two reads still decodes correctly.
                    using var message = new MemoryStream();
                    message.Write(buffer, 0, result.Count);
                    while (!result.EndOfMessage)
                    {
                        result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                        message.Write(buffer, 0, result.Count);
                    }

                    string text = Encoding.UTF8.GetString(message.ToArray());
                    messageReceived?.Invoke(text);
                    DebugDraw.LogDebugOutput(StringPool.GetString(313622802) + text);
                }
                else if (result.MessageType == WebSocketMessageType.Close)
                {
                    // If Disconnect already claimed closing, the loop just exits; otherwise it
                    // completes the close handshake, after which the state is no longer Open and
                    // the while loop ends.
                    lock (syncRoot)
                    {
                        if (closing)
                        {
                            break;
                        }

                        closing = true;
                    }

                    await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, StringPool.GetString(313629217), CancellationToken.None);
                    disconnected?.Invoke();
                    DebugDraw.LogDebugOutput(StringPool.GetString(313629191));
                }
                else if (result.MessageType == WebSocketMessageType.Binary)
                {
                    // Binary data is neither kept nor delivered; each binary read only produces a
                    // log call.
                    DebugDraw.LogDebugOutput(StringPool.GetString(313629399));
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception ends the loop; handlers get only ex.Message, and disconnected is not
            // raised on this path.
            error?.Invoke(ex.Message);
            DebugDraw.LogDebugOutput(StringPool.GetString(313629333) + ex.Message);
        }
    }

    public async Task Disconnect()
    {
        // Claiming closing before the await keeps ReceiveLoop from answering a close frame that
        // arrives during CloseAsync.
        lock (syncRoot)
        {
            if (closing)
            {
                return;
            }

            closing = true;
        }

        // When the socket is not Open, nothing is sent and disconnected is not raised, yet closing
        // stays set.
        if (webSocket.State == WebSocketState.Open)
        {
            await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, StringPool.GetString(313629285), CancellationToken.None);
            disconnected?.Invoke();
            DebugDraw.LogDebugOutput(StringPool.GetString(313629258));
        }
    }
}
