// Stand-in for Unity's remote settings service (not rebuilt): the values come from the JSON object in
// remote-settings.json under persistentDataPath, and Updated is raised once after start.
using System.IO;
using System.Text.Json;
using UnityStandIn;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        static bool s_raised;

        public static int GetInt(string key, int defaultValue)
        {
            JsonElement? value = Find(key);
            return value.HasValue && value.Value.ValueKind == JsonValueKind.Number && value.Value.TryGetInt32(out int i) ? i : defaultValue;
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            JsonElement? value = Find(key);
            if (value.HasValue && value.Value.ValueKind == JsonValueKind.True)
                return true;
            if (value.HasValue && value.Value.ValueKind == JsonValueKind.False)
                return false;
            return defaultValue;
        }

        static JsonElement? Find(string key)
        {
            // The file is read and parsed on every call, so edits take effect at once, unlike
            // Unity, which serves cached values from its last server fetch.
            string file = Path.Combine(Application.persistentDataPath, "remote-settings.json");
            if (key == null || !File.Exists(file))
                return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty(key, out JsonElement value))
                        return value.Clone();
                }
            }
            catch (JsonException ex)
            {
                Player.Print("[RemoteSettings] " + file + " is not valid JSON: " + ex.Message);
            }
            catch (IOException ex)
            {
                Player.Print("[RemoteSettings] cannot read " + file + ": " + ex.Message);
            }
            return null;
        }

        internal static void RaiseUpdatedOnce()
        {
            if (s_raised || Updated == null)
                return;
            s_raised = true;
            foreach (UpdatedEventHandler handler in Updated.GetInvocationList())
            {
                try
                {
                    handler();
                }
                catch (System.Exception ex)
                {
                    Player.Report(ex);
                }
            }
        }

        internal static void ResetState()
        {
            Updated = null;
            s_raised = false;
        }
    }
}
