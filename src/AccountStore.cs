/*
 * Keeps one static, shared list of accounts in memory and persists it as JSON in the roaming
 * configuration directory. LoadAccountsAsync replaces the list with the file's contents on a
 * worker thread, or with an empty list. SaveAccounts writes a given list back to the file with the
 * same resolved name. Accounts are added either directly or through the M3U path, which fills them
 * from dialog input, rejects a repeated address and keeps only accounts that validate. GetAccounts
 * hands out the live list itself, so callers share it rather than a snapshot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using libmpv.Json;
using belreren;
using belreren.Classes;
using belreren.Controls.OpenDialog;
using belreren.Helpers;

public sealed class AccountStore
{
    /// <summary>
    /// Every static method reads or changes this field. SetAccounts and LoadAccountsAsync replace
    /// it outright, so a list obtained earlier from GetAccounts no longer reflects later changes.
    /// </summary>
    private static List<Account> accounts = new List<Account>();

    public static List<Account> GetAccounts()
    {
        return accounts;
    }

    public static void SetAccounts(List<Account> value)
    {
        accounts = value;
    }

    public static async Task LoadAccountsAsync()
    {
        await Task.Run(delegate
        {
            string path = MainWindow.ConfigMng.RoamingDir + StringResolver.Resolve(-370824424);
            if (File.Exists(path))
            {
                // LoadAccounts can return null, and the check below turns that into an empty list,
                // so the field is never left null here.
                accounts = LoadAccounts(path);
            }
            if (accounts == null)
            {
                accounts = new List<Account>();
            }
        });
    }

    public static async Task AddAccountAsync(Account account)
    {
        await Task.Run(delegate
        {
            // Adding an account that is already in the list does nothing.
            if (!accounts.Contains(account))
            {
                accounts.Add(account);
            }
        });
    }

    public static async Task<bool> ConfirmAccountDialogAsync(Account account, AccountDialogResult dialogResult)
    {
        // Delegates unchanged, so confirming the dialog always treats the account as M3U.
        return await AddM3UAccountAsync(account, dialogResult);
    }

    public static async Task<bool> AddM3UAccountAsync(Account account, AccountDialogResult dialogResult)
    {
        return await Task.Run(delegate
        {
            bool result = false;
            // The account is changed in place before any check runs, so these values stay on it
            // even when the method returns false.
            account.AccountType = AccType.M3U;
            account.IsUrlValid = false;
            account.Address = dialogResult.Address;
            account.Name = dialogResult.Name;
            for (int i = 0; i < accounts.Count; i++)
            {
                // The duplicate test compares Address alone, by exact case-sensitive string
                // equality; a different name does not make an account distinct.
                if (accounts[i].Address == account.Address)
                {
                    return false;
                }
            }
            // Only status 200 counts as valid; any other code leaves the list unchanged.
            if (Auth.ValidateAccount(account) != 200)
            {
                return false;
            }
            accounts.Add(account);
            result = true;
            return result;
        });
    }

    public static async Task<ImageSource> LoadImageAsync(string path)
    {
        return await Task.Run(delegate
        {
            BitmapFrame result = null;
            if (AppDomain.CurrentDomain.BaseDirectory != null)
            {
                try
                {
                    // A malformed path or an undecodable image yields null. Freezing lets the
                    // frame created on this worker thread be used from the UI thread.
                    result = BitmapFrame.Create(new Uri(path));
                    result.Freeze();
                }
                catch
                {
                    result = null;
                }
            }
            return result;
        });
    }

    public static async Task<bool> RemoveAccountAsync(Account account)
    {
        return await Task.Run(delegate
        {
            bool result = false;
            int count = accounts.Count;
            for (int i = 0; i < accounts.Count; i++)
            {
                // Only the first matching entry is removed.
                if (accounts[i] == account)
                {
                    result = true;
                    accounts.RemoveAt(i);
                    break;
                }
            }
            // The result is true only when the list actually shrank.
            if (count == accounts.Count)
            {
                result = false;
            }
            return result;
        });
    }

    private static List<Account> LoadAccounts(string filePath)
    {
        string path = MainWindow.ConfigMng.RoamingDir;
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
            // A directory created just now cannot hold the file, so null is returned and the
            // caller falls back to an empty list.
            return null;
        }
        List<Account> list = null;
        if (File.Exists(filePath))
        {
            using (Stream stream = FileExtensions.OpenForRead(filePath))
            {
                try
                {
                    list = JsonSerializer.DeserializeObject<List<Account>>(stream);
                }
                catch
                {
                    // On a parse failure the file is kept as a ".bak" copy, replacing any earlier
                    // backup, and null is returned.
                    File.Copy(filePath, filePath + ".bak", true);
                }
            }
        }
        return list;
    }

    public static void SaveAccounts(List<Account> accountList)
    {
        string path = MainWindow.ConfigMng.RoamingDir;
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        string filePath = path + StringResolver.Resolve(-370824424);
        using (Stream stream = FileExtensions.OpenForWrite(filePath))
        {
            // Serialization errors are swallowed, so callers get no sign that a save failed.
            try
            {
                JsonSerializer.SerializeObject(stream, accountList);
            }
            catch
            {
            }
        }
    }
}
