/*
 * Error texts returned in operation results, kept as compile-time constants, so each use gets the
 * literal value copied in when it is built. Strings containing {0} or {1} are format templates and
 * need that many arguments supplied, for example through string.Format; the rest are used as they
 * stand. Related texts sit in loose groups by subject: general failures, storage nodes, uploads
 * and devices, pools, disks and licensing.
 */
namespace LanroLia.Storage.Management.OperationsMessages
{
    internal class ErrorMessages
    {
        public const string ERR_MSG_LICENSE_INAVLID     = "License validation fail";
        public const string ERR_MSG_OPERATION_ERROR     = "An unexpected error has occurred";
        /// <summary>
        /// Detailed variant of the generic error: {0} receives the underlying message, so "timeout"
        /// yields "An unexpected error has occurred. [Message: timeout]".
        /// </summary>
        public const string ERR_MSG_DETAILS_OPERATION_ERROR     = "An unexpected error has occurred. [Message: {0}]";


        public const string ERR_MSG_STORAGE_NODE_NOT_REGISTRED  = "No storage nodes registred";
        public const string ERR_MSG_STORAGE_NODE_BAD_LICENSE_ERROR = "Unable to add storage node. License validation fail";
        /// <summary>
        /// Takes two arguments in order: the node IP for {0} and the parse message for {1}.
        /// </summary>
        public const string ERR_MSG_STORAGE_NODE_INTERFACES = "Error parsing storage node interfaces. [Storage node IP: '{0}', Message: '{1}']";
        public const string ERR_MSG_STORAGE_NODE_PARAMS = "Creation params are empty.";
        public const string ERR_MSG_STORAGE_NODE_NOT_ENOUGH_RAM_FOR_CACHE   = "Not enough available RAM for cache.";
        /// <summary>
        /// The 128 and 20480 bounds in these two texts are plain text and check nothing, so a
        /// changed limit must be edited here as well.
        /// </summary>
        public const string ERR_MSG_STORAGE_NODE_MIN_CACHE_SIZE   = "Minimum possible cache size is 128 Mb.";
        public const string ERR_MSG_STORAGE_NODE_MAX_CACHE_SIZE   = "Specify cache size which is between 128MB and 20480 MB";
        public const string ERR_MSG_STORAGE_NODE_NOT_FOUND = "Storage nodes for disk creation wasn't found!";
        public const string ERR_MSG_STORAGE_NODE_NOT_ENOUGH_FREE_DISK_SPACE = "Not enough free disk space available";
        /// <summary>
        /// {0} is the node address that could not be reached.
        /// </summary>
        public const string ERR_MSG_STORAGE_NODE_NOT_AVAILABLE     = "Couldn't connect to storage node IP:'{0}'";

        public const string ERR_MSG_COULDNT_PARSE_CACHE_MODE     = "Couldn't parse cache mode value from powershell";


        public const string ERR_MSG_FILE_ALREADY_EXIST = "File with name '{0}' already exist";
        public const string ERR_MSG_WRONG_EXTENSION = "File with extension '{0}' can't be loaded";
        public const string ERR_MSG_FILE_IS_ALREADY_UPLOADING = "Another file is being uploaded";
        /// <summary>
        /// {0} receives the content type that actually arrived.
        /// </summary>
        public const string ERR_MSG_CONTENT_TYPE_ERROR = "Expected a multipart request, but got {0}";
        public const string ERR_MSG_MIVEREL_DEVICE_ALREADY_EXISTS = "MiveRel device with name '{0}' already exists";
        public const string ERR_MSG_LICENSE_IS_NOT_INSTALLED             = "License is not installed";
        public const string ERR_MSG_STORAGE_NODE_IS_NOT_REGISTERED = "Storage node isn't registered";
        public const string ERR_MSG_POOL_NOT_FOUND = "Pool not found";
        public const string ERR_MSG_EDIT_POOL_IS_NOT_AVAILABLE_IN_CURRENT_STATE = "Edit pool is not available in the current state";
        public const string ERR_MSG_REBUILD_POOL_IS_NOT_AVAILABLE_IN_CURRENT_STATE = "Rebuilding pool is not available in the current state";
        public const string ERR_MSG_STORAGE_POOL_PATH_IS_NOT_SET = "Storage Pool Path isn't set";
        
        public const string ERR_MSG_POOL_WITH_NAME_ALREADY_EXISTS = "Poll with name '{0}' already exists";
        /// <summary>
        /// {0} is the requested pool name and {1} the existing pool it may clash with.
        /// </summary>
        public const string ERR_MSG_POOL_NAME_MAY_CONFLICT_WITH_WITH_ANOTHER_NAME = "The pool name '{0}' may conflict with the pool '{1}'";
        public const string ERR_MSG_POOL_NAME_IS_RESERVED_WORD = "Cannot create '{0}' pool: name is reserved";
        /// <summary>
        /// Only {0} is a placeholder; the square brackets in md[DIGIT] are literal text and pass
        /// through formatting unchanged.
        /// </summary>
        public const string ERR_MSG_POOL_NAME_IS_MD_WORD    = "Cannot create '{0}' pool: name started with 'md[DIGIT]' ";
        public const string ERR_MSG_INVALID_POOL_CONFIGURATION = "Invalid configuration for the pool";
        
        public const string ERR_MSG_DISK_NAME_IS_NOT_EXISTS = "Disk '{0}' isn't exists";
        /// <summary>
        /// {0} is the disk name and {1} its current state.
        /// </summary>
        public const string ERR_MSG_DISK_NAME_IS_NOT_READY = "Disk '{0}' is '{1}'";
        public const string ERR_MSG_DISK_NAME_ALREADY_USED = "Disk '{0}' already used";
        /// <summary>
        /// The disk name goes in {0} and the owning pool name in {1}.
        /// </summary>
        public const string ERR_MSG_DISK_NAME_ALREADY_USED_IN_POOL = "Disk '{0}' already used in pool '{1}'";
        
        /// <summary>
        /// {0} names the object that already has an operation running.
        /// </summary>
        public const string ERR_MSG_ANOTHER_OPERATION_ON_OBJECT_IN_PROGRESS = "Another operation on the '{0}' is already in progress.";
        public const string ERR_MSG_POOL_NAME_MUST_BEGIN_WITH_LETTER = "Pool name '{0}' must begin with a letter";
        public const string ERR_MSG_POOL_NAME_IS_NOT_EXISTS = "Pool name isn't exists";
        public const string ERR_MSG_LICENSE_TYPE_INVALID = "License type '{0}' is invalid";
        
        public const string ERR_MSG_PARTITIONID_NOT_FOUND = "Partition Id for disk '{0}' not found";
        public const string ERR_MSG_DISK_NOT_FOUND = "Disk not found";
        public const string ERR_MSG_DISK_STATE_IS_INVALID = "Disk state is invalid";

        public const string ERR_MSG_POOL_TYPE_IS_INVALID = "Pool type is invalid";
        /// <summary>
        /// These texts take no arguments, so they cannot name the pool or disks involved.
        /// </summary>
        public const string ERR_MSG_NUMBER_OF_GROUPS_LESS_THAN_OPIGINAL_POOL = "The number of groups is less than there are in the pool";
        public const string ERR_MSG_INVALID_CONFIGURATION_MISMATCH_BETWEEN_GROUPS_AND_DISKS = "Invalid configuration: Mismatch between groups and disks";

        /// <summary>
        /// Same wording as the storage node free space text, so the message alone does not tell
        /// which check produced it.
        /// </summary>
        public const string ERR_MSG_POOL_NOT_ENOUGH_FREE_DISK_SPACE = "Not enough free disk space available";

        /// <summary>
        /// Both license texts send the user to settings and take no arguments.
        /// </summary>
        public const string ERR_MSG_LICENSE_IS_EXPIRED = "License is expired. Upgrade the license in settings";
        public const string ERR_MSG_STORAGE_CAPACITY_LICENSE_EXCEEDED = "Storage Capacity license exceeded. Upgrade the license in settings";
    }
}
