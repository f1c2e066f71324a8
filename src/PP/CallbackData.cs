/*
 * Holds one passport server reply: res is the transport status and data the parsed JSON. Success
 * combines them with a per-request list of accepted return codes, which Filter fills before the
 * reply is judged.
 */
using System;
using System.Collections.Generic;
using LitJson;
namespace PP
{
    public class CallbackData
    {
        public string err { get; set; }
        public string body { get; set; }

        public bool Success
        {
            get
            {
                // For example, res 0 with returnCode "92103" succeeds only if Filter("92103") or
                // Filter("*") ran. A res of -1 or -2 fails whatever the filter holds.
                return !WWWError && (ReturnCode == "0" || MuteNoneHttpErrors || ErrorFilter.Contains(ReturnCode));
            }
        }


        public string ReturnCode
        {
            get
            {
                // When res is 0 and data has no returnCode, this yields "0", which counts as
                // success.
                if (res == 0)
                {
                    if (data.Contains("returnCode"))
                    {
                        return data["returnCode"].ToString();
                    }
                    else
                    {
                        return res.ToString();
                    }
                }
                else
                {
                    return res.ToString();
                }
            }
        }

        public bool WWWError
        {
            get { return res == -1 || res == -2; }
        }

        public bool MuteNoneHttpErrors { get; protected set; }
        public JsonData data;
        /// <summary>
        /// Starting at -1 means WWWError stays true until res is assigned.
        /// </summary>
        public int res = -1;
        List<string> ErrorFilter = new List<string>();
        public void Filter(string f)
        {
            // Once "*" has been seen, the list stays empty and any later codes are ignored.
            if (MuteNoneHttpErrors)
                return;

            if (f == "*")
            {
                MuteNoneHttpErrors = true;
                ErrorFilter.Clear();
                return;
            }

            if (!ErrorFilter.Contains(f))
                ErrorFilter.Add(f);
        }
    }
}
