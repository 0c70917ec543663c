/*
 * Holds the four sheets and fills the one named by a sheet constant from JSON text. MainApp loads
 * all four from resources at startup. Parse turns the text into a row list. It gives null for
 * blank text, unreadable JSON, an empty array or an array holding any null row. On null, each
 * sheet's Load, and the General branch, keep their old value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Belvolix.Model
{
    /// <summary>
    /// The game's sheets. Each sheet arrives as a JSON array of rows keyed by field name.
    /// </summary>
    public class Definitions
    {
        public const string DEF_GENERAL = "General";
        public const string DEF_LEVELS = "Levels";
        public const string DEF_STAGES = "Stages";
        public const string DEF_SHAPES = "Shapes";

        /// <summary>
        /// Not readonly, unlike the other sheets, because a load replaces the whole General object
        /// instead of refilling a list.
        /// </summary>
        public StructGeneral General = new StructGeneral();
        public readonly LevelDefinitions Levels = new LevelDefinitions();
        public readonly StageDefinitions Stages = new StageDefinitions();
        public readonly ShapeDefinitions Shapes = new ShapeDefinitions();

        /// <summary>
        /// An empty or unreadable answer leaves the sheet as it was.
        /// </summary>
        public void LoadFromJSON(string definition, string json)
        {
            // A name that matches none of the four constants falls through and changes nothing.
            switch (definition)
            {
                case DEF_GENERAL:
                    var general = Parse<StructGeneral>(definition, json);
                    if (general != null)
                    {
                        // Only the first row of the General sheet is kept; any further rows are
                        // ignored.
                        General = general[0];
                    }
                    break;
                case DEF_LEVELS:
                    Levels.Load(Parse<StructLevel>(definition, json));
                    break;
                case DEF_STAGES:
                    Stages.Load(Parse<StructStage>(definition, json));
                    break;
                case DEF_SHAPES:
                    Shapes.Load(Parse<StructShape>(definition, json));
                    break;
            }
        }

        private static List<T> Parse<T>(string definition, string json) where T : class
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            try
            {
                var rows = JsonConvert.DeserializeObject<List<T>>(json);
                // For example, "[{...}, null]" yields null, so the whole sheet is rejected rather
                // than loaded with a gap.
                return rows != null && rows.Count > 0 && rows.TrueForAll(row => row != null) ? rows : null;
            }
            catch (Exception e)
            {
                // The error is logged as a warning and not rethrown, so startup goes on with the
                // sheet unchanged.
                Debug.LogWarning("Definitions " + definition + " not loaded: " + e.Message);
                return null;
            }
        }
    }
}
