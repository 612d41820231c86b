/*
 * Converts between JSON text and objects with Json.NET. Object2JsonString returns null for null
 * input and passes strings, ints and decimals through ToString. It writes DataSets through
 * DataSet2Json and serializes anything else with dates in yyyy-MM-dd HH:mm:ss form, turning any
 * exception into null. DataSet2Json builds an array with one DataTable2Json object per table, each
 * holding the table name, row count, column names and rows. GetJsonResult also turns parse errors
 * into null, while Json2Object lets them reach the caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.IO;
using System.Text;

namespace TordaZa.Utils
{
    /// <summary>
    /// JSON处理工具类
    /// </summary>
    public class JsonUtil
    {

        /// <summary>
        /// 将JSON字符串转为返回结果对象
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        public static Model.WebResult.WebResultModel GetJsonResult(string jsonString)
        {
            try
            {
                // Malformed or mismatched text gives null, so callers must check before use.
                return JsonConvert.DeserializeObject<Model.WebResult.WebResultModel>(jsonString);
            }
            catch
            { return null; }
        }
        /// <summary>
        /// JSON字符串转换为对象
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        public static object Json2Object(string jsonString, Type type)
        {
            // Ignore skips JSON nulls, so those members of the target keep their default values.
            JsonSerializerSettings setting = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };

            return JsonConvert.DeserializeObject(jsonString, type, setting);
        }

        /// <summary>
        /// 对象转换为JSON字符串
        /// </summary>
        /// <param name="obj">对象实体</param>
        /// <returns>JSON字符串</returns>
        public static string Object2JsonString(object obj)
        {
            try
            {
                if (obj == null)
                {
                    return null;
                }
                else if (obj is string)
                {
                    // Strings come back as they are, not as quoted JSON literals: abc stays abc,
                    // not "abc".
                    return obj.ToString();
                }
                else if (obj is int || obj is decimal)
                {
                    return obj.ToString();
                }

                // Applies to DateTime members: a four-digit year, month and day, then 24-hour time
                // to the second.
                JsonConverter[] converts = { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" } };
                if (obj is DataSet)
                {
                    var ds = obj as DataSet;
                    if (ds != null)
                    {
                        return DataSet2Json(ds, "yyyy-MM-dd HH:mm:ss");
                    }
                }
                return JsonConvert.SerializeObject(obj, converts);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// This overload has no try/catch, so serialization errors reach the caller, and null,
        /// strings and DataSets all go straight to Json.NET.
        /// </summary>
        public static string Object2JsonString(object obj, string dateTimeFormat)
        {
            JsonConverter[] converts = { new IsoDateTimeConverter { DateTimeFormat = dateTimeFormat } };
            return JsonConvert.SerializeObject(obj, converts);
        }

        /// <summary>
        /// Produces {"TableName":…,"Count":rows,"Column":[names],"DataTable":[rows]}; for example,
        /// table T with 2 rows and columns A and B gives
        /// {"TableName":"T","Count":2,"Column":["A","B"],"DataTable":[…]}.
        /// </summary>
        private static string DataTable2Json(DataTable dt, string dataTimeFormat)
        {
            StringBuilder sb = new StringBuilder();

            JsonWriter writer = new JsonTextWriter(new StringWriter(sb));

            IsoDateTimeConverter timeConverter = new IsoDateTimeConverter { DateTimeFormat = dataTimeFormat };

            writer.Formatting = Formatting.None;

            writer.WriteStartObject();
            writer.WritePropertyName("TableName");
            writer.WriteValue(dt.TableName);
            writer.WritePropertyName("Count");
            writer.WriteValue(dt.Rows.Count);
            writer.WritePropertyName("Column");
            writer.WriteStartArray();
            foreach (DataColumn col in dt.Columns)
            {
                writer.WriteValue(col.ColumnName);
            }
            writer.WriteEndArray();
            writer.WritePropertyName("DataTable");
            // Inserts the already serialized row array as raw JSON, not as an escaped string.
            writer.WriteRawValue(JsonConvert.SerializeObject(dt, Formatting.None, timeConverter));

            writer.WriteEndObject();

            return sb.ToString();
        }

        public static string DataSet2Json(DataSet ds, string dataTimeFormat)
        {
            StringBuilder sb = new StringBuilder();
            JsonWriter writer = new JsonTextWriter(new StringWriter(sb));

            writer.Formatting = Formatting.None;
            writer.WriteStartArray();
            foreach (DataTable dt in ds.Tables)
            {
                // Each table's object is embedded raw in the outer array; a DataSet with no tables
                // gives [].
                writer.WriteRawValue(DataTable2Json(dt, dataTimeFormat));
            }
            writer.WriteEndArray();

            return sb.ToString();
        }
    }
}
