using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

#nullable disable
namespace RalviDor.EmailClient
{
  public sealed partial class ImapSmtpAccount : AccountBase, IAccount, IDisposable
  {
    /// <summary>
    /// Each value is a distinct power of two, so several can be combined with bitwise OR.
    /// </summary>
    [System.Flags]
    private enum Flags
    {
      BackgroundDispatchThreads = 1,
      ForgoIdling = 2,
      IsMessageSequenceDesynchronized = 4,
      ExpectingUnchangingExistsResponse = 8,
      RefreshAllMessagesOnChange = 16, // 0x00000010
      ExecutingSelect = 32, // 0x00000020
      FetchingNewMessages = 64, // 0x00000040
      KeepsConnected = 256, // 0x00000100
      MaintainsMessageList = 512, // 0x00000200
    }

    private interface IOperationInfo
    {
      OperationKind Kind { get; }

      int TotalRetries { get; }

      int TotalReconnectAttempts { get; }

      int LatestRetries { get; }

      int LatestReconnectAttempts { get; }

      object Result { get; set; }
    }
  }
}
