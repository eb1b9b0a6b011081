namespace EZMetrology.Data { public static class Settings { public static string AppFullPath => ""; } }
