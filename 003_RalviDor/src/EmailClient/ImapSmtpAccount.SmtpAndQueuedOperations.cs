/*
 * Sends queued mail operations over one SMTP connection and holds MIME helpers for reading parts
 * and attaching files. Smtp_ProcessOperations takes each operation from SendQueue into Sending and
 * runs its Core steps in order. Before each attempt it calls Smtp_Connect, which reuses an
 * authenticated client or builds a new one. A step's true, null or false result decides whether to
 * advance, reconnect and retry, or cancel. SendQueue's lock guards Sending and the queue, and the
 * Smtp field is shared with Smtp_Disconnect. Each operation reports its outcome through the
 * TaskCompletionSource of the nested QueuedOperation types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LumiSoft.Net.AUTH;
using LumiSoft.Net.MIME;
using LumiSoft.Net.SMTP.Client;

namespace RalviDor.EmailClient
{
    /// <summary>
    /// Represents an email account based on IMAP for mail retrieval and SMTP for mail sending.
    /// </summary>
    public sealed partial class ImapSmtpAccount : AccountBase, IAccount, IDisposable
    {
        #region Email Sending

        /// <summary>
        /// Runs on the calling thread until no operation is dequeued or cancellation stops it. A
        /// step returning null causes a one-second pause, a disconnect and a retry of that same
        /// step. A false result or a non-network exception abandons the operation, and the loop
        /// moves on to the next queued one.
        /// </summary>
        private void Smtp_ProcessOperations(CancellationToken cancellationToken)
        {
            // Returning here skips the try/finally, so an existing client stays connected when
            // nothing is queued.
            if (SendQueue.Count == 0)
                return;

            try
            {
                while (true)
                {
                    // The queue lock keeps Sending consistent with Smtp_CancelQueueOperations,
                    // which takes the same lock; Monitor locks are reentrant, so calling it here
                    // is allowed.
                    lock (SendQueue)
                        if (cancellationToken.IsCancellationRequested)
                        {
                            // Sending is cleared before cancelling, so the Sending?. calls inside
                            // the cancel are no-ops and only still-queued operations are
                            // cancelled.
                            Sending = null;
                            Smtp_CancelQueueOperations(cancellationToken);
                        }
                        else
                        {
                            Sending = Dequeue(SendQueue);
                        }

                    // A null Sending, from cancellation or from Dequeue, ends processing; the
                    // finally block still disconnects.
                    if (Sending == null)
                        return;

                    // Marks an operation already faulted or cancelled, so that TrySetCompleted is
                    // not called for it afterwards.
                    var abandoned = false;
                    var operations = Sending.CoreOperations;
                    foreach (var coreOperation in operations)
                    {
                        // The Latest counters restart for every step, while the Total counters
                        // keep counting across all steps of the operation.
                        Sending.LatestRetries = 0;
                        Sending.LatestReconnectAttempts = 0;

                        bool? operationResult = null;
                        while (operationResult != true)
                        {
                            try
                            {
                                // Smtp_Connect returns at once when the client is still
                                // authenticated, so a new connection is only built after a
                                // disconnect.
                                if (!cancellationToken.IsCancellationRequested)
                                    Smtp_Connect(cancellationToken);
                                if (!cancellationToken.IsCancellationRequested)
                                {
                                    // A null entry in CoreOperations counts as a successful step.
                                    operationResult = coreOperation == null ? true : coreOperation.Invoke(Sending, cancellationToken);
                                    if (!cancellationToken.IsCancellationRequested)
                                    {
                                        if (operationResult == null)
                                        {
                                            Debug_Log?.Invoke(this, "Reconnect during Sending Operation processing requested by send operation.");
                                            Sending.AddRetry();
                                        }
                                        else if (operationResult == false)
                                        {
                                            Debug_Log?.Invoke(this, "Cancellation of Send Operation requested by send operation.");
                                        }
                                    }
                                }
                            }
                            catch (Exception exception) when (exception is IOException or SocketException or TimeoutException)
                            {
                                // After a network exception operationResult is still null, because
                                // true exits the loop and false breaks it. The check below
                                // therefore sleeps, counts a reconnect attempt and disconnects
                                // before retrying.
                                Debug_Exception?.Invoke(this, exception);
                                Debug_LogError?.Invoke(this, $"Reconnect during Sending Operation processing due to {exception.GetType().Name}: {exception.Message}");
                            }
                            catch (Exception exception)
                            {
                                // Any other exception faults this operation's task and skips its
                                // remaining steps, while later queued operations are still
                                // processed.
                                Debug_Exception?.Invoke(this, exception);
                                Debug_LogError?.Invoke(this, $"Cancellation of Send Operation due to {exception}");
                                Sending.TrySetException(exception);
                                abandoned = true;
                                break;
                            }

                            // Cancellation is caught here even after an earlier step succeeded:
                            // the next step skips both connect and invoke, leaves null, and lands
                            // here. Sending is still set, so it is cancelled with the token along
                            // with the rest of the queue.
                            if (operationResult != true && cancellationToken.IsCancellationRequested)
                            {
                                Debug_Log?.Invoke(this, "Cancellation of Operation processing through Token.");
                                Smtp_CancelQueueOperations(cancellationToken);
                                return;
                            }

                            if (operationResult == false)
                            {
                                Sending.TrySetCanceled();
                                abandoned = true;
                                break;
                            }

                            if (operationResult == null)
                            {
                                // Blocks the thread for a second; the disconnect that follows
                                // forces Smtp_Connect to build a fresh client on the next pass.
                                Thread.Sleep(TimeSpan.FromSeconds(1));
                                Sending.AddReconnectAttempt();
                                Smtp_Disconnect();
                            }
                        }

                        if (abandoned)
                            break;
                    }

                    if (!abandoned)
                        Sending.TrySetCompleted();
                }
            }
            finally
            {
                Smtp_Disconnect();
            }
        }

        /// <summary>
        /// Sequence: connect with implicit SSL only for SMTPEncryption.SSL, then EHLO, then
        /// STARTTLS and a second EHLO for TLS, then SASL auth. A cancellation check returning
        /// midway leaves an unauthenticated client, which the next call disposes and replaces.
        /// </summary>
        private void Smtp_Connect(CancellationToken cancellationToken)
        {
            if (Smtp?.IsAuthenticated == true)
                return;

            Smtp_Disconnect();
            if (cancellationToken.IsCancellationRequested)
                return;

            Smtp = new SMTP_Client();

            Smtp.Connect(SmtpHost, SmtpPort, SmtpEncryption == SMTPEncryption.SSL);
            if (cancellationToken.IsCancellationRequested)
                return;

            // The greeting names the client by its local IP address in square brackets, the
            // address-literal form.
            Smtp.EhloHelo("[" + Smtp.LocalEndPoint.Address?.ToString() + "]");

            if (SmtpEncryption == SMTPEncryption.TLS)
            {
                if (cancellationToken.IsCancellationRequested)
                    return;

                Smtp.StartTLS();

                if (cancellationToken.IsCancellationRequested)
                    return;

                // EHLO is sent again after STARTTLS because the server's capabilities must be
                // learned anew over the encrypted channel.
                Smtp.EhloHelo("[" + Smtp.LocalEndPoint.Address?.ToString() + "]");
            }

            if (cancellationToken.IsCancellationRequested)
                return;

            var smtpAuthMethods = ImapSmtpTest.ParseAuthMethods(SmtpAuthMethods);
            string[] smtpSupportedAuthMethods = Smtp.SaslAuthMethods;
            // The login falls back to EmailAddress when SmtpLoginName is null or empty. The
            // mechanism is picked by GetBestAuthMethod from the configured methods and those the
            // server advertised.
            AUTH_SASL_Client smtpCredentials = ImapSmtpTest.GetBestAuthMethod(string.IsNullOrEmpty(SmtpLoginName) ? EmailAddress : SmtpLoginName, Password, smtpSupportedAuthMethods, smtpAuthMethods, "smtp", Smtp.RemoteEndPoint.Address.ToString());
            Smtp.Auth(smtpCredentials);
        }

        private void Smtp_CancelQueueOperations(CancellationToken? cancellationToken = null)
        {
            Smtp_CancelQueueOperations(null, cancellationToken);
        }

        /// <summary>
        /// Under the queue lock, the current operation is resolved by exception first, then by
        /// cancellation with the token, then by plain cancellation. Every queued operation is
        /// cancelled the same way, with the token when one is given, and the queue is emptied.
        /// </summary>
        private void Smtp_CancelQueueOperations(Exception exception, CancellationToken? cancellationToken = null)
        {
            lock (SendQueue)
            {
                if (exception is not null)
                    Sending?.TrySetException(exception);
                else if (cancellationToken.HasValue)
                    Sending?.TrySetCanceled(cancellationToken.Value);
                else
                    Sending?.TrySetCanceled();

                Sending = null;

                if (cancellationToken.HasValue)
                {
                    foreach (var operation in SendQueue)
                        operation.TrySetCanceled(cancellationToken.Value);
                }
                else
                {
                    foreach (var operation in SendQueue)
                        operation.TrySetCanceled();
                }

                SendQueue.Clear();
            }
        }

        private void Smtp_Disconnect()
        {
            try
            {
                // Interlocked.Exchange lets only one caller obtain and dispose a given client; any
                // concurrent caller sees null and returns.
                var oldClient = Interlocked.Exchange(ref Smtp, null);
                if (oldClient == null)
                    return;
                oldClient.Dispose();

                Debug_Log?.Invoke(this, "Smtp disconnected.");
            }
            catch (Exception exception)
            {
                // Disposal errors are logged and swallowed so that callers such as the finally in
                // Smtp_ProcessOperations never throw from here.
                Debug_Exception?.Invoke(this, exception);
                Debug_LogError?.Invoke(this, $"Error disconnecting/disposing Smtp: {exception}");
            }
        }

        #endregion

        #region Email Processing

        private void Account_MarkMessagesAsDeleted_Imap(Task<IEnumerable<string>> task)
        {
            // Reading Result blocks until the task finishes, and throws AggregateException if the
            // task faulted.
            SetDeleted(task.Result);
        }

        private void Account_MarkMessagesAsDeleted_Imap(Task<IEnumerable<IMessage>> task)
        {
            SetDeleted(task.Result);
        }

        #endregion

        /// <summary>
        /// Joins header and body into one buffer so they parse as a single MIME entity; with no
        /// header, only the body is parsed. Both streams must report Length.
        /// </summary>
        internal static string ReadPartContent(Stream header, Stream body)
        {
            if (header is null)
                return body is null ? null : ReadPartContent(body);

            using MemoryStream memory = new MemoryStream(new byte[(header?.Length ?? 0) + (body?.Length ?? 0)]);
            Helper.DrainFullStream(header, memory);
            Helper.DrainFullStream(body, memory);
            if (memory.Length == 0)
                return null;

            return ReadPartContent(memory);
        }

        internal static string ReadPartContent(Stream part)
        {
            // Rewinds so parsing starts at the beginning; the stream must be seekable.
            part.Position = 0;

            using var message = MIME_Message.ParseFromStream(part);
            // Only a text body is returned, decoded with its declared charset; multipart and other
            // bodies yield null.
            if (message.Body is MIME_b_Text text)
            {
                using (var reader = new StreamReader(text?.GetDataStream(), text.GetCharset()))
                    return reader.ReadToEnd();
            }

            return null;
        }

        internal static MIME_Entity AttachFile(MIME_Entity @base, DraftAttachment attachment, bool inline)
        {
            var contentID = attachment.ContentId;
            if (contentID != null && !MessageDraft.IsValidMessageId(contentID))
                throw new FormatException($"Invalid Content-Id encountered in {(inline ? nameof(MessageDraft.HtmlInlineAttachments) : nameof(MessageDraft.Attachments))}: {contentID}");

            var body = new MIME_b_Unknown(attachment.MediaType ?? MIME_MediaTypes.Application.octet_stream);
            @base.Body = body;
            using (var data = attachment.GetDataStream())
                body.SetData(data, attachment.MediaType?.StartsWith("message/", StringComparison.OrdinalIgnoreCase) == true ? MIME_TransferEncodings.SevenBit : MIME_TransferEncodings.Base64);

            var contentType = @base.ContentType;
            // RFC 2047 encoding lets names with non-ASCII characters be written into the header
            // parameter.
            contentType.Parameters.EncodeRfc2047 = true;
            contentType.Param_Name = attachment.Name;
            if (contentID != null)
                @base.ContentID = contentID[0] == '<' ? contentID : "<" + contentID + ">";
            var attachmentInfo = @base.ContentDisposition = new MIME_h_ContentDisposition(inline ? MIME_DispositionTypes.Inline : MIME_DispositionTypes.Attachment);
            attachmentInfo.Parameters.EncodeRfc2047 = true;
            var fileName = attachment.FileName;
            if (fileName != null)
                attachmentInfo.Param_FileName = fileName;
            // Negative sizes are left out of the Content-Disposition.
            if (attachment.Size is { } size and >= 0)
                attachmentInfo.Param_Size = size;
            if (attachment.CreationDate is { } creationDate)
                attachmentInfo.Param_CreationDate = creationDate;
            if (attachment.ModificationDate is { } modificationDate)
                attachmentInfo.Param_ModificationDate = modificationDate;
            if (attachment.ReadDate is { } readDate)
                attachmentInfo.Param_ReadDate = readDate;

            return @base;
        }

        #region Nested type: QueuedOperation

        /// <summary>
        /// Holds an operation's steps and retry counters for Smtp_ProcessOperations; subclasses
        /// decide how completion reaches the caller.
        /// </summary>
        private abstract class QueuedOperationBase : IOperationInfo
        {
            internal Core[] CoreOperations;

            public OperationKind Kind { get; private set; }

            public int TotalRetries { get; internal set; }

            public int TotalReconnectAttempts { get; internal set; }

            public int LatestRetries { get; internal set; }

            public int LatestReconnectAttempts { get; internal set; }

            /// <summary>
            /// A step may store its outcome here; TrySetCompleted reads it, and every completion
            /// method clears it.
            /// </summary>
            public object Result { get; set; }

            protected QueuedOperationBase(OperationKind kind, params Core[] coreOperations)
            {
                Kind = kind;
                CoreOperations = coreOperations;
            }

            internal void AddRetry()
            {
                LatestRetries++;
                TotalRetries++;
            }

            internal void AddReconnectAttempt()
            {
                LatestReconnectAttempts++;
                TotalReconnectAttempts++;
            }

            internal abstract void TrySetCompleted();
            internal abstract void TrySetCanceled();
            internal abstract void TrySetCanceled(CancellationToken cancellationToken);
            internal abstract void TrySetException(Exception exception);

            // If operation was successful return true.
            // If operation needs a reconnect and retry return null.
            // If operation was cancelled return false.
            public delegate bool? Core(IOperationInfo operationInfo, CancellationToken cancellationToken);
        }

        /// <summary>
        /// Completes a TaskCompletionSource; a second completion attempt has no effect, because the
        /// Try methods on the source do not overwrite a finished task.
        /// </summary>
        private class QueuedOperationBase<TResult> : QueuedOperationBase
        {
            internal TaskCompletionSource<TResult> CompletionSource;

            public Task Task => CompletionSource.Task;

            protected QueuedOperationBase(params Core[] operations)
                : this(OperationKind.Other, operations)
            { }

            protected QueuedOperationBase(OperationKind kind, params Core[] operations)
                : base(kind, operations)
            {
                CompletionSource = new TaskCompletionSource<TResult>();
            }

            internal void TrySetResult(TResult result)
            {
                CompletionSource.TrySetResult(result);
                Result = null;
            }

            internal override void TrySetCompleted()
            {
                // A Result that is null or not a TResult completes the task with default(TResult).
                CompletionSource.TrySetResult(Result is TResult result ? result : default);
                Result = null;
            }

            internal override void TrySetCanceled()
            {
                CompletionSource.TrySetCanceled();
                Result = null;
            }

            internal override void TrySetCanceled(CancellationToken cancellationToken)
            {
                CompletionSource.TrySetCanceled(cancellationToken);
                Result = null;
            }

            internal override void TrySetException(Exception exception)
            {
                CompletionSource.TrySetException(exception);
                Result = null;
            }
        }

        /// <summary>
        /// Uses itself as the result type, so its task carries a QueuedOperation value.
        /// </summary>
        private class QueuedOperation : QueuedOperationBase<QueuedOperation>, IQueuedOperation
        {
            /// <summary>
            /// Returns an operation with no steps whose task has already finished with a null
            /// result.
            /// </summary>
            public static QueuedOperation MakeCompletedOperation(OperationKind kind = OperationKind.Other)
            {
                var operation = new QueuedOperation(kind);
                operation.TrySetResult(default);
                return operation;
            }

            internal QueuedOperation(params Core[] operations)
                : base(operations)
            { }

            internal QueuedOperation(OperationKind kind, params Core[] operations)
                : base(kind, operations)
            { }
        }

        private class QueuedOperation<TResult> : QueuedOperationBase<TResult>, IQueuedOperation<TResult>, IQueuedOperation
        {
            /// <summary>
            /// Hides the untyped Task with a typed one over the same completion source.
            /// </summary>
            public new Task<TResult> Task => CompletionSource.Task;

            /// <summary>
            /// Returns an operation with no steps whose task has already finished with the given
            /// result.
            /// </summary>
            public static QueuedOperation<TResult> MakeCompletedOperation(TResult result, OperationKind kind = OperationKind.Other)
            {
                var operation = new QueuedOperation<TResult>(kind);
                operation.TrySetResult(result);
                return operation;
            }

            internal QueuedOperation(params Core[] operations)
                : base(operations)
            { }

            internal QueuedOperation(OperationKind kind, params Core[] operations)
                : base(kind, operations)
            { }
        }

        #endregion
    }
}
