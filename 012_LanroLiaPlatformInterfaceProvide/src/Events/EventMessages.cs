namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Events { 
    // IMPORTANT: Format catalog 
    // each message mus be separeted by blank line 
    // string containts must be in same line as const variable! 
    // Do not add comments or other json strings!!! Parsing tools 
    
    class EventMessages
    {
        /// <summary>
        /// The {0} placeholder takes the user name or session id when formatted.
        /// </summary>
        public const string Password_change_for_user_was_successful = "Password was successfully changed for user '{0}'";   
        public const string User_was_successfully_logged_on = "User '{0}' was successfully logged on"; 
        public const string User_failed_to_log_on = "User '{0}' failed to log on";
        public const string VCenter_unknown_user_failed_to_log_on = "vCenter user with session '{0}' failed to log on";
        public const string VCenter_known_user_failed_to_log_on = "vCenter user '{0}' failed to log on";
        public const string User_was_logged_of = "User '{0}' was logged off";
     }
}
