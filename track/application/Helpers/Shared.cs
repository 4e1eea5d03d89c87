using System;
using System.Collections.Generic;

namespace track.application.Helpers
{
    /// <summary>The audit texts, kept in the four languages the audit is written in.</summary>
    public static class Shared
    {
        /// <summary>
        /// This order must match the order of the texts in every array below.
        /// </summary>
        private static readonly string[] languages = { "PT", "EN", "FR", "ES" };

        private static readonly Dictionary<string, string[]> texts = new Dictionary<string, string[]>
        {
            ["ImportDailyPlans"] = new[] { "Importação de planos diários: {0}", "Import of daily plans: {0}", "Importation des plans journaliers : {0}", "Importación de planes diarios: {0}" },
            ["ImportDailyWorks"] = new[] { "Importação de planos de trabalho: {0}", "Import of work plans: {0}", "Importation des plans de travail : {0}", "Importación de planes de trabajo: {0}" },
            ["ScheduleIntegration"] = new[] { "Integração {0} do plano diário {1}", "{0} integration of the daily plan {1}", "Intégration {0} du plan journalier {1}", "Integración {0} del plan diario {1}" },
            ["DailyPlan"] = new[] { "Plano diário", "Daily plan", "Plan journalier", "Plan diario" },
        };

        /// <summary>
        /// An unknown key throws. A language not in the list gives index -1 and also throws.
        /// </summary>
        public static string Rm_GetString(string key, string language) => texts[key][Array.IndexOf(languages, language)];
    }
}
