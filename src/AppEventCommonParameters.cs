using System;
using System.Globalization;
using UnityEngine;

public static class AppEventCommonParameters
{
    private static readonly string KEY_ACCOUNT_CREATED = "AccountCreatedDate";

    /// <summary>
    /// Whole days since the first launch, whose date is saved the first time it is asked.
    /// </summary>
    public static int GetDurationAfterAccountCreated()
    {
        if (!PlayerPrefs.HasKey(KEY_ACCOUNT_CREATED))
            PlayerPrefs.SetString(KEY_ACCOUNT_CREATED, DateTime.Now.ToString("o"));

        DateTime created = DateTime.Parse(PlayerPrefs.GetString(KEY_ACCOUNT_CREATED), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        return (int)(DateTime.Now - created).TotalDays;
    }
}
