/*
 * Declares the checker's state fields, plus one static instance field shared class-wide.
 */
using System.Collections;

namespace CustomTyping {
    partial class RomanLetterChecker {
        private static RomanLetterChecker instance;
        /// <summary>
        /// Non-generic Hashtable: keys and values are object, so reads need casts.
        /// </summary>
        private Hashtable table;
        private int xl_counter;
        private bool checking_flag;
        private CharacterNode prev_check_node;
    }
}
