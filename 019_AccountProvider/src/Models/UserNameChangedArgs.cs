using System;


namespace AccountProvider.Models
{

  /// <summary>
  /// Event arguments for a User Name change event.
  /// </summary>

  /// <typeparam name="TUser">Type of user class</typeparam>

  public class UserNameChangedArgs<TUser> : EventArgs
  {
    /// <summary>
    /// Public readonly fields, not properties: set only by the constructor, so handlers cannot
    /// reassign them.
    /// </summary>
    public readonly TUser User;
    public readonly string OldName;

    /// <summary>
    /// No null checks; either argument may be stored as null.
    /// </summary>
    public UserNameChangedArgs(TUser user, string oldName)
    {
      User = user;
      OldName = oldName;
    }
  }


}
