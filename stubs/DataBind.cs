// Stand-in for the game's data binding library (BS_GameCommon.DataBind): bindable models, the
// DataMember keys that fill them from JSON, and observable collections kept in step.
using GameNetClient;
using LitJson;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace BS_GameCommon.DataBind
{
    public class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the field and raises PropertyChanged, only when the value changes.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [Flags]
    public enum DataMemberFlags
    {
        None = 0,
        ExtendString = 1,
    }

    /// <summary>
    /// The JSON key of a property; InstanceType is the class made for a JSON object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DataMemberAttribute : Attribute
    {
        public DataMemberAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; }

        public DataMemberFlags Flags { get; set; }

        public Type InstanceType { get; set; }
    }

    public class ObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }
    }

    public static class DataBindExtensions
    {
        /// <summary>
        /// Fills target with the converted entries of source and keeps the two in step both ways: a
        /// change to either list is copied to the other. An entry of target goes back into source as
        /// it is, so it must be a TSource too.
        /// </summary>
        public static void SyncCollection<TSource, TTarget>(this ObservableCollection<TSource> source, ObservableCollection<TTarget> target, Func<TSource, TTarget> convert)
        {
            bool syncing = false;
            Action<Action> once = copy =>
            {
                if (syncing)
                {
                    return;
                }
                syncing = true;
                try
                {
                    copy();
                }
                finally
                {
                    syncing = false;
                }
            };
            once(() => Mirror(source, target, convert));
            source.CollectionChanged += (sender, e) => once(() => Mirror(source, target, convert));
            target.CollectionChanged += (sender, e) => once(() => Mirror(target, source, x => (TSource)(object)x));
        }

        /// <summary>
        /// The data binder: makes a T and fills each property that has a DataMember whose key the
        /// JSON holds.
        /// </summary>
        public static T ToObject<T>(this JsonData json)
        {
            return (T)Bind(json, typeof(T));
        }

        static void Mirror<TFrom, TTo>(IEnumerable<TFrom> from, ICollection<TTo> to, Func<TFrom, TTo> convert)
        {
            var items = from.Select(convert).ToList();
            to.Clear();
            foreach (var item in items)
            {
                to.Add(item);
            }
        }

        static object Bind(JsonData json, Type type)
        {
            var obj = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var member = property.GetCustomAttribute<DataMemberAttribute>();
                if (member == null || !json.ContainsKey(member.Key))
                {
                    continue;
                }
                var value = json[member.Key];
                if (value == null)
                {
                    property.SetValue(obj, null);
                }
                else if (value.IsObject)
                {
                    property.SetValue(obj, Bind(value, member.InstanceType ?? property.PropertyType));
                }
                else
                {
                    property.SetValue(obj, JsonHelper.ToBaseType(value, property.PropertyType));
                }
            }
            return obj;
        }
    }
}
