/*
 * Turns a semicolon-separated product list into a set of subscription flags, and supplies a
 * digits-only test for strings. Subscriptions builds its result by OR-ing in one flag for each
 * code it recognises. IsNumeric is an extension method that the subscription page uses to check an
 * admin number before moving focus on.
 */
using System;
using System.Windows;

namespace RalviDor.Subscribe2FENBETEC
{
	internal static class Helper
	{
        //
        // FENBETEC Subscriptions
        //

        [Flags()]
        internal enum FENBETECSubscriptions
        {
            /// <summary>
            /// Each member is a separate bit, so any mix of subscriptions fits in one value; None
            /// (zero) means no code was recognised.
            /// </summary>
            None        = 0x0000,
            Player      = 0x0001,  // DMU
            Recorder    = 0x0002,  // DNRECORDER
            Dragon      = 0x0004,  // DNDRAGON
            PlayerWF    = 0x0008,  // DMUHAENDLER
            RecorderWF  = 0x0010,  // DNRECORDERHAENDLER
            DNGOUPGRADE = 0x0020,
            DNDragon30  = 0x0100,  // DNDRAGON30
        }

        //
        // Methods to parse the "Products" string
        //

        internal static FENBETECSubscriptions Subscriptions(string products)
        {
            // Stays None for null, for empty input, or for a list that holds no known code.
            FENBETECSubscriptions fenbetecSubscriptions = FENBETECSubscriptions.None;

            if (!String.IsNullOrEmpty(products))
            {
                // Tokens are not trimmed, so " DMU" with a leading space matches nothing, and the
                // empty token from "DMU;;" is skipped as well.
                string[] subscriptions = products.Split(';');

                foreach (string subscription in subscriptions)
                {
                    // Matching ignores case, and unknown codes fall through every branch with no
                    // effect; a repeated code just sets the same bit again. Example:
                    // "dmu;DNDRAGON;xyz" gives Player | Dragon = 0x0005.
                    if (String.Equals(subscription, "DMU", StringComparison.OrdinalIgnoreCase))
                    {
                        fenbetecSubscriptions |= FENBETECSubscriptions.Player;
                    }
                    else if (String.Equals(subscription, "DNRECORDER", StringComparison.OrdinalIgnoreCase))
                    {
                        fenbetecSubscriptions |= FENBETECSubscriptions.Recorder;
                    }
                    else if (String.Equals(subscription, "DNDRAGON", StringComparison.OrdinalIgnoreCase))
                    {
                        fenbetecSubscriptions |= FENBETECSubscriptions.Dragon;
                    }
                    else if (String.Equals(subscription, "DMUHAENDLER", StringComparison.OrdinalIgnoreCase))
                    {
                        fenbetecSubscriptions |= FENBETECSubscriptions.PlayerWF;
                    }
                    else if (String.Equals(subscription, "DNRECORDERHAENDLER", StringComparison.OrdinalIgnoreCase))
                    {
                        fenbetecSubscriptions |= FENBETECSubscriptions.RecorderWF;
                    }
                    else if (String.Equals(subscription, "DNGOUPGRADE", StringComparison.OrdinalIgnoreCase))
                    {
                        fenbetecSubscriptions |= FENBETECSubscriptions.DNGOUPGRADE;
                    }
                    else if (String.Equals(subscription, "DNDRAGON30", StringComparison.OrdinalIgnoreCase))
                    {
                        fenbetecSubscriptions |= FENBETECSubscriptions.DNDragon30;
                    }
                }
            }

            return fenbetecSubscriptions;
        }

        //
        // Methods to parse FENBETEC commands
        //

        internal static Boolean IsNumeric(this String s)
        {
            // Accepts one or more ASCII digits and nothing else: "123" is true, while "", "-5" and
            // "12a" are false. A new Regex is built on every call.
            return (new System.Text.RegularExpressions.Regex(@"^[0-9]+$").IsMatch(s));
        }
    }
}
