/*
 * Carries the chosen Windows user, their display name and a Store-service flag.
 */
using Windows.System;

namespace MicrosoftStoreServices.Shared
{
    public class MicrosoftUserInfo
    {
        public  bool IsStoreServiceLoading { get; set; }

        public  string UserName { get; set; }

        public  User CurrentUser { get; set; }
    }
}
