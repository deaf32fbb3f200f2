/*
 * Keeps plugin UI sessions keyed by the user's auth token, a JWT, using storage inherited from
 * Manager (Items, GetItem, AddItem, RemoveItem and SyncObj). Every public method works under
 * SyncObj. The get and set paths first purge keys that can't be read as a JWT or fall outside
 * their validity window. Lookups never throw; a missing session yields an empty placeholder.
 * Revocation signs every stored session out through the AuthorizationProvider and then empties the
 * store.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using NLog;
using LanroLia.Common.Log;
using LanroLia.Utils;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Plugin;

public class PluginUISessionsManager : Manager<PluginUISessionsManager, PluginUISession, Object>
{
    /// <summary>
    /// Sentinel id: SetPluginSession refuses to store a session with it, and GetPluginSession
    /// returns it when nothing is found, so callers test against it.
    /// </summary>
    public const string EMPTY_SESSION_ID = "";
    public const string EMPTY_SESSION_URL = "";
    private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger("VCenterSessionManager");
    public override void Initialize(object data = null)
    {
    }


    /// <summary>
    /// Example: a null token, an expired token or an unknown token all return a new placeholder
    /// with an empty id and endpoint. Lookup errors are logged instead of being thrown.
    /// </summary>
    public PluginUISession GetPluginSession(string userAuthToken)
    {
        lock (SyncObj)
        {
            try
            {
                RemoveBrokenTokens();

                if (!string.IsNullOrEmpty(userAuthToken))
                {
                    var item = GetItem(userAuthToken);

                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            catch (Exception ex)
            {
                // The token is masked in the log: the message shows "empty" for null and "***"
                // otherwise, so the token itself is never logged.
                _logger.Warn($"No vCenter UI session found for auth token '{(userAuthToken == null ? "empty" : "***")}'. Error ('{ex.Message}')");
            }

            // A new placeholder is created on every call. Its consoleSessionUid keeps its default
            // empty string.
            return new PluginUISession { sessionID = EMPTY_SESSION_ID, endpoint = EMPTY_SESSION_URL };
        }
    }

    /// <summary>
    /// Each logout runs synchronously while the lock is held. A failed or rejected logout is only
    /// logged, the loop moves on, and every entry is cleared whatever the results.
    /// </summary>
    public void RevokeAllSessions(AuthorizationProvider auth, RequestContext requestContext)
    {
        try
        {
            lock (SyncObj)
            {
                _logger.Info("==> Revoke all vCenter UI sessions ...");

                foreach (var sessionPair in Items)
                {
                    try
                    {
                        // The key is cast with "as", so a non-string key reaches LogoutAsync as
                        // null.
                        if (auth.LogoutAsync(sessionPair.Key as string, requestContext).GetAwaiter().GetResult())
                        {
                            _logger.Info("Signing out of SSO session '" + sessionPair.Value.consoleSessionUid + "' completed successfully");
                        }
                        else
                        {
                            _logger.Warn("Signing out of SSO session '" + sessionPair.Value.consoleSessionUid + "' was not completed successfully");
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn($"Failed to logout SSO session '{sessionPair.Value.consoleSessionUid}'. Error ('{ex.Message}')");
                    }
                }
                
                Items.Clear();
                
                _logger.Info("<== Revoke completed");
            }
        }
        catch (Exception ex)
        {
            _logger.Warn("Failed to revoke all vCenter UI sessions. Error ('" + ex.Message + "')");
        }
    }

    /// <summary>
    /// Stale tokens are purged before the checks. An empty token, a null session or a session
    /// carrying the sentinel id is silently ignored.
    /// </summary>
    public void SetPluginSession(string userAuthToken, PluginUISession session)
    {
        lock (SyncObj)
        {
            RemoveBrokenTokens();

            if (string.IsNullOrEmpty(userAuthToken)) return;
            if (session == null) return;
            if (session.sessionID == EMPTY_SESSION_ID) return;

            AddItem(userAuthToken, session);
        }
    }

    /// <summary>
    /// Moves a session from oldToken to newToken. Each failed step throws a bare Exception so that
    /// one catch logs it and returns false. The new key is added before the old one is removed. If
    /// AddItem fails, the old entry stays. If RemoveItem fails after that, both keys point to the
    /// session and false is returned. This path doesn't purge stale tokens.
    /// </summary>
    public bool UpdateSessionToken(string oldToken, string newToken)
    {
        lock (SyncObj)
        {
            try
            {
                if (string.IsNullOrEmpty(oldToken) || string.IsNullOrEmpty(newToken))
                {
                    throw new Exception();
                }

                var item = GetItem(oldToken);
                if (item == null)
                {
                    throw new Exception();
                }

                if (!AddItem(newToken, item))
                {
                    throw new Exception();
                }

                return RemoveItem(oldToken);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to update session token.");
            }

            return false;
        }
    }

    /// <summary>
    /// Shared handler. It is used only from RemoveBrokenTokens, which runs inside SyncObj locks.
    /// </summary>
    private readonly JwtSecurityTokenHandler _jwtHandler = new ();
    /// <summary>
    /// Copies the keys into a list first so entries can be removed while looping. A key is dropped
    /// when ReadJwtToken throws (for example on a null or non-JWT key), when the current UTC time
    /// is past ValidTo, or when it is before ValidFrom. Example: a token whose expiry was one
    /// minute ago is removed on the next get or set. The outer catch swallows any remaining error.
    /// </summary>
    private void RemoveBrokenTokens()
    {
        try
        {
            List<object> keysList = Items.Keys.ToList();
            keysList.ForEach(key =>
            {
                try
                {
                    var jwtToken = _jwtHandler.ReadJwtToken(key as string);
                    if (jwtToken == null) throw new Exception();

                    if (DateTime.UtcNow > jwtToken.ValidTo) throw new Exception();

                    if (DateTime.UtcNow < jwtToken.ValidFrom) throw new Exception();
                }
                catch
                {
                    Items.Remove(key, out PluginUISession session);
                }
            });
        }
        catch
        {
        }
    }
}
