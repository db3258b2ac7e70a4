// Stands in for Android's widgets (Android.Widget): the views, adapters and toasts that the app uses.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public class LinearLayout : ViewGroup
    {
    }

    public class TableLayout : ViewGroup
    {
    }

    public class TextView : View
    {
        string text = "";

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        public void SetTextColor(Color color)
        {
        }
    }

    public class EditText : TextView
    {
    }

    public class Button : TextView
    {
    }

    public class CheckBox : Button
    {
        public bool Checked { get; set; }

        public override bool PerformClick()
        {
            if (IsShown && Enabled)
                Checked = !Checked;
            return base.PerformClick();
        }
    }

    public class ImageView : View
    {
        // the name of the drawable shown
        public string Drawable { get; private set; }

        public void SetImageResource(int resId)
        {
            Drawable = Host.Drawable(resId);
        }
    }

    public class AdapterView : ViewGroup
    {
        BaseAdapter adapter;

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public BaseAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                SelectedItemPosition = 0;
                FirstVisiblePosition = 0;
            }
        }

        public int FirstVisiblePosition { get; protected set; }

        public int Count { get { return adapter == null ? 0 : adapter.Count; } }
        /// <summary>
        /// With an empty adapter this stays 0, where Android's Spinner reports -1.
        /// </summary>
        public int SelectedItemPosition { get; private set; }
        public object SelectedItem { get { return SelectedItemPosition < Count ? GetItemAtPosition(SelectedItemPosition) : null; } }

        public object GetItemAtPosition(int position)
        {
            return adapter.GetItem(position);
        }

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
        }

        public bool PerformItemClick(int position)
        {
            if (!IsShown || !Enabled || position >= Count)
                return false;
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(View targetView, int position, long id)
            {
                // The target view and position are dropped in this stub, while Android's info also
                // exposes them.
                Id = id;
            }

            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public void SmoothScrollToPosition(int position)
        {
            // The list jumps at once so that this item comes first, while Android scrolls smoothly
            // and only until the item is visible.
            FirstVisiblePosition = position;
        }
    }

    public class Spinner : AdapterView
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override object GetItem(int position)
        {
            return this[position];
        }
    }

    // rows are plain text views
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly T[] objects;

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects)
        {
            this.objects = objects;
        }

        public override T this[int position] { get { return objects[position]; } }
        public override int Count { get { return objects.Length; } }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new view is made for each call here, and the given layout and any convertView are
            // ignored.
            return new TextView { Text = objects[position].ToString() };
        }

        public void SetDropDownViewResource(int resource)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            // Nothing is displayed and the duration is ignored; the text is only recorded by the
            // host.
            Host.Toasts.Add(text);
        }
    }
}
