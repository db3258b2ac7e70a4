// Stands in for Android's Bluetooth (Android.Bluetooth): an adapter, its bonded devices and RFCOMM
// sockets, set up by the host, whose input streams carry the bytes the host says a device sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Android.App;

namespace Android.Bluetooth
{
    public class BluetoothAdapter : Java.Lang.Object
    {
        public BluetoothAdapter(bool enabled, params BluetoothDevice[] bonded)
        {
            IsEnabled = enabled;
            Bonded = new List<BluetoothDevice>(bonded);
        }

        public static BluetoothAdapter DefaultAdapter { get { return Host.Bluetooth; } }

        public bool IsEnabled { get; private set; }
        public List<BluetoothDevice> Bonded { get; }

        // whether the app has asked for the bonded devices yet
        public bool Asked { get; private set; }

        // an adapter that is off reports no bonded devices
        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                Asked = true;
                return IsEnabled ? Bonded : new List<BluetoothDevice>();
            }
        }

        public bool Enable()
        {
            // The adapter is on at once here, while Android's Enable only starts turning it on and
            // IsEnabled turns true later.
            IsEnabled = true;
            return true;
        }

        public bool Disable()
        {
            IsEnabled = false;
            return true;
        }
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        public BluetoothDevice(string name, string address)
        {
            Name = name;
            Address = address;
            InReach = true;
        }

        public string Name { get; }
        public string Address { get; }
        public bool InReach { get; set; }

        // the last socket the app made to this device
        public BluetoothSocket Socket { get; private set; }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid)
        {
            // The UUID is ignored in this stub, while Android uses it to look up the service on
            // the device.
            Socket = new BluetoothSocket(this);
            return Socket;
        }

        // the device sends bytes: returns once the app has read them and waits for more
        public void Send(byte[] bytes)
        {
            if (Socket != null && Socket.IsConnected)
                Socket.Input.Send(bytes);
        }
    }

    public class BluetoothSocket : Java.Lang.Object
    {
        readonly BluetoothDevice device;

        internal BluetoothSocket(BluetoothDevice device)
        {
            this.device = device;
        }

        internal Pipe Input { get; } = new Pipe();
        public bool IsConnected { get; private set; }
        public Stream InputStream { get { return Input; } }

        public void Connect()
        {
            // Only a device out of reach fails here; Android's Connect also throws when the
            // adapter is off, which this stub does not check.
            if (!device.InReach)
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            IsConnected = true;
        }

        public void Close()
        {
            IsConnected = false;
            Input.Close();
        }
    }

    // A read blocks until bytes come or the stream is closed.
    class Pipe : Stream
    {
        readonly Queue<byte> bytes = new Queue<byte>();
        bool closed;
        bool reading;

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (bytes)
            {
                reading = true;
                Monitor.PulseAll(bytes);
                while (bytes.Count == 0 && !closed)
                    Monitor.Wait(bytes);
                reading = false;
                int n = 0;
                while (n < count && bytes.Count > 0)
                    buffer[offset + n++] = bytes.Dequeue();
                // Once the socket is closed and no bytes are left, a read returns 0 here, while
                // Android's socket stream throws an IOException.
                return n;
            }
        }

        internal void Send(byte[] data)
        {
            lock (bytes)
            {
                foreach (var b in data)
                    bytes.Enqueue(b);
                Monitor.PulseAll(bytes);
                while ((bytes.Count > 0 || !reading) && !closed)
                    if (!Monitor.Wait(bytes, Host.TimeOut))
                        throw new TimeoutException("nothing reads the socket");
            }
        }

        protected override void Dispose(bool disposing)
        {
            lock (bytes)
            {
                closed = true;
                Monitor.PulseAll(bytes);
            }
            base.Dispose(disposing);
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }
}
