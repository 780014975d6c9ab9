/*
 * Stages of an Exchange account test: connecting by a known URL or by Autodiscover, preparing,
 * sending and waiting for two test mails, a timeout, evaluation and deletion, and a successful or
 * completed end.
 */
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;
using Microsoft.Exchange.WebServices.Data;
using DNSTools;

namespace RalviDor
{
    public enum ExchangeTestProgress
    {
        None,
        ConnectingToKnownUrl,
        ConnectingUsingAutodiscover,
        PreparingTest,
        PreparingTestMail1,
        SendingTestMail1,
        WaitingForTestMail1,
        PreparingTestMail2,
        SendingTestMail2,
        WaitingForTestMail2,
        TimedOutWaitingForTestMail,
        EvaluatingTestMail,
        DeletingTestMail,
        AccountTestSuccessful,
        AccountTestCompleted
    }
}
