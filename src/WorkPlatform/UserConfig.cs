/*
 * Groups one Company object with a CountInfo list of KV entries into a single settings object.
 */
using System.Collections.Generic;

namespace WorkPlatform
{
    public class UserConfig
    {
        public Company Company
        {
            get;
            set;
        }

        public List<KV> CountInfo
        {
            get;
            set;
        }
    }
}
