/*
 * Message model filled from the backend JSON. The PropertyChanged weaver adds change notification,
 * so UI bindings follow edits such as IsSelected. The UI members build screen-reader text from the
 * read state and the creation time.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.ARB
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using SELRANEX.Net.Helpers;

    using Newtonsoft.Json;

    using PropertyChanged;

    [DebuggerDisplay("Title: {Title}, Id: {Id}, IsSelected: {IsSelected}")]
    [AddINotifyPropertyChangedInterface]
    public class PersonalMessage
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("creationTimestamp")]
        public DateTime CreationTimestamp { get; set; }

        [JsonProperty("readTimestamp")]
        public DateTime? ReadTimestamp { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("parameters")]
        public Dictionary<string, string> Parameters { get; set; }

        /// <summary>
        /// A message counts as unread until the server supplies a readTimestamp.
        /// </summary>
        [JsonIgnore]
        public bool IsNew => !ReadTimestamp.HasValue;

        #region UI Extensions

        /// <summary>
        /// Example: an unread message titled "X" gives "Ongelezen, X, ontvangen op " followed by
        /// the humanized creation time. For a read message the prefix is empty, so the text starts
        /// with ", ".
        /// </summary>
        [JsonIgnore]
        public string A11yText => $"{A11yPrefix}, {Title}, ontvangen op {CreationTimestamp.Humanize()}";

        public string A11yPrefix => IsNew ? "Ongelezen" : string.Empty;

        /// <summary>
        /// Selection state for the UI only. It is excluded from JSON, so it resets whenever a
        /// message is deserialized again.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected { get; set; }
        #endregion
    }
}
