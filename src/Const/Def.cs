/*
 * Shared result codes, status messages, a timeout value and a date-time format string, all kept as
 * compile-time constants.
 */
using UnityEngine;

namespace Const
{
    public static class Def
    {
        public const int SUCCESS_CODE = 0;
        /// <summary>
        /// Every failure code is negative, so each one differs from the zero success code.
        /// </summary>
        public const int FAILED_CODE = -1;
        public const int ASYNC_FAILED_CODE = -2;
        public const int SIGNATURE_NOT_MATCH_CODE = -3;
        public const float TIME_OUT = 60.0f;

        public const string SUCCESS_MESSAGE = "Success";
        public const string FAILED_MESSAGE = "Failed";
        public const string INSTANCE_EXIST_MESSAGE = "instance already exists";
        public const string TIME_FORMAT = "yyyy/MM/dd HH:mm:ss";
    }
}
