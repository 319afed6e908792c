// Stand-in for the game's network library (GameNetClient, HTTPModule): the message base classes,
// the client interface that the game hands in, and the JSON helpers over LitJson.
using HTTPModule;
using LitJson;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace HTTPModule
{
    public enum HTTPMethods
    {
        Get,
        Post,
    }
}

namespace GameNetClient
{
    public abstract class MsgBase
    {
        public abstract void Serialize(JsonData json);

        public abstract void DeSerialize(JsonData json);
    }

    /// <summary>
    /// A message that comes from the server, a push or a reply, on its route.
    /// </summary>
    public abstract class MsgBaseResponse : MsgBase
    {
        public string route;
    }

    public abstract class HttpMsgRequest : MsgBase
    {
        public string route;
        public HTTPMethods method;
    }

    /// <summary>
    /// HttpCode is the reply's status; a refused reply carries its error code in code.
    /// </summary>
    public abstract class HttpMsgResponse : MsgBaseResponse
    {
        public int HttpCode { get; set; }
        public string code;
    }

    /// <summary>
    /// The game's network client: requests with their replies, and pushes by route.
    /// </summary>
    public interface INDGameClient
    {
        void SendRequest<TResponse>(HttpMsgRequest request, Action<TResponse> callback) where TResponse : HttpMsgResponse, new();

        void Subscribe<T>(Action<T> handler, string route) where T : MsgBaseResponse, new();

        void UnSubscribe<T>(Action<T> handler, string route) where T : MsgBaseResponse, new();
    }

    /// <summary>
    /// Reads and writes message fields by key. A missing or null key reads as the default given, an
    /// empty list or null; a ulong is kept in a long, so every ulong comes back as it was written.
    /// </summary>
    public static class JsonHelper
    {
        public static T ReadBaseType<T>(JsonData json, string key, T defaultValue = default(T))
        {
            var value = Value(json, key);
            return value == null ? defaultValue : (T)ToBaseType(value, typeof(T));
        }

        public static T? ReadNullableBaseType<T>(JsonData json, string key) where T : struct
        {
            return ReadBaseType<T?>(json, key);
        }

        public static void WriteBaseType<T>(JsonData json, string key, T value)
        {
            json[key] = ToJsonData(value);
        }

        public static List<T> ReadArrayBaseType<T>(JsonData json, string key)
        {
            return ReadArray(json, key, x => (T)ToBaseType(x, typeof(T)));
        }

        public static void WriteArrayBaseType<T>(JsonData json, string key, List<T> list)
        {
            WriteArray(json, key, list, x => ToJsonData(x));
        }

        public static List<T> ReadArrayClass<T>(JsonData json, string key) where T : MsgBase, new()
        {
            return ReadArray(json, key, ReadObject<T>);
        }

        public static void WriteArrayClass<T>(JsonData json, string key, List<T> list) where T : MsgBase
        {
            WriteArray(json, key, list, x => WriteObject(x));
        }

        public static T ReadClass<T>(JsonData json, string key) where T : MsgBase, new()
        {
            var value = Value(json, key);
            return value == null ? null : ReadObject<T>(value);
        }

        public static void WriteClass<T>(JsonData json, string key, T value) where T : MsgBase
        {
            json[key] = value == null ? null : WriteObject(value);
        }

        internal static T ReadObject<T>(JsonData json) where T : MsgBase, new()
        {
            var msg = new T();
            msg.DeSerialize(json);
            return msg;
        }

        internal static JsonData WriteObject(MsgBase msg)
        {
            var json = new JsonData();
            json.SetJsonType(JsonType.Object);
            msg.Serialize(json);
            return json;
        }

        /// <summary>
        /// Converts a JSON number, string or boolean to type (a number, string, enum or nullable).
        /// </summary>
        internal static object ToBaseType(JsonData value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            object raw = value.IsString ? (object)(string)value : value.IsBoolean ? (object)(bool)value : value.IsDouble ? (object)(double)value : (long)value;
            if (type.IsEnum)
            {
                return raw is string name ? Enum.Parse(type, name) : Enum.ToObject(type, raw);
            }
            if (type == typeof(ulong) && raw is long number)
            {
                return unchecked((ulong)number);
            }
            return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        static JsonData ToJsonData(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case ulong number:
                    return new JsonData(unchecked((long)number));
                case uint number:
                    return new JsonData((long)number);
                default:
                    return new JsonData(value);
            }
        }

        static JsonData Value(JsonData json, string key)
        {
            return json != null && json.IsObject && json.ContainsKey(key) ? json[key] : null;
        }

        static List<T> ReadArray<T>(JsonData json, string key, Func<JsonData, T> read)
        {
            var list = new List<T>();
            var array = Value(json, key);
            for (int i = 0; array != null && i < array.Count; i++)
            {
                list.Add(read(array[i]));
            }
            return list;
        }

        static void WriteArray<T>(JsonData json, string key, List<T> list, Func<T, JsonData> write)
        {
            if (list == null)
            {
                json[key] = null;
                return;
            }
            var array = new JsonData();
            array.SetJsonType(JsonType.Array);
            foreach (var item in list.Select(write))
            {
                array.Add(item);
            }
            json[key] = array;
        }
    }
}
