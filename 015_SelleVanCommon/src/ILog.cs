/*
 * Contracts only, with no implementations: tracing, listeners and layouts for TraceEvent records,
 * a paired serializer and deserializer, drag-and-drop handlers, direction-key selection and BR
 * control. An IConfig creates an IListener by name, and a listener accepts TraceEvent records or
 * plain messages and has a Close. An ILayout formats one TraceEvent onto a TextWriter and exposes
 * Header and Footer text. An ISerializable writes itself through ISerializer and reads itself back
 * through IDeserializer.
 */
using System;
using System.IO;
using System.Windows;

namespace SelleVan.Common
{
    public interface IBackgroundRender
    {
        void StartBR();
        void StopBR();
        void EnableBR(bool isEnable);
        /// <summary>
        /// The region is given as a start and a length, so its end is start + duration; for
        /// example, start 100 with duration 50 ends at 150.
        /// </summary>
        void UpdateBRRegion(long start, long duration);
    }

    public interface IConfig
    {
        IListener CreateListener(string name);
    }

    public interface IDelegateReference
    {
        Delegate Target { get; }
    }

    public interface IDeserializer
    {
        object Read();

        void Reset();
    }

    public interface IDirectionKeySelector
    {
        void SelectByDirectionKey(int targetFocusedIndex);

        int GetLastestFocusedItemIndex();
    }

    public interface IDragBeginHandler
    { 
        DragAdorner DragAdorner { get; }

        /// <summary>
        /// The returned point is one output, and isVisible is a second output through the ref flag.
        /// </summary>
        Point GetRelativeOffset(ref bool isVisible);

        void OnDragBegin(DragBeginEventArgs e);

        void OnGiveFeedback(GiveFeedbackEventArgs e);
    }   
    
    public interface IDragDropHandler
    {
        void OnCancelDragLeave(DragEventArgs e);
        void OnDragEnter(object sender, DragEventArgs e);
        void OnDragLeave(object sender, DragEventArgs e);
        void OnDragOver(object sender, DragEventArgs e);
        void OnDrop(object sender, DragEventArgs e);
    }

    public interface IListener
    {
        void Close();
        void AddEvent(TraceEvent traceEvent);
        void AddMessage(string message);

        string Name { get; }
    }

    public interface ILayout
    {
        void Format(TextWriter writer, TraceEvent traceEvent);
        string Header { get; }
        string Footer { get; }
    }

    public interface ISerializable
    {
        float Version { get; }

        void Read(IDeserializer deSerializer);
        
        void Write(ISerializer serializer);
    }

    public interface ISerializer
    {
        void Write(bool value);
        void Write(byte value);
        void Write(char value);
        void Write(DateTime value);
        void Write(decimal value);
        void Write(double value);
        void Write(float value);
        void Write(int value);
        void Write(long value);
        /// <summary>
        /// C# picks the overload at compile time: an int argument binds to Write(int), while a
        /// value typed as object, or an enum value, binds to this one.
        /// </summary>
        void Write(object value);
        void Write(sbyte value);
        void Write(short value);
        void Write(string value);
        void Write(uint value);
        void Write(ulong value);
        void Write(ushort value);

        void Close();
    }

    public interface ITrace
    {
        void TraceInformation(string message);
        void TraceInformation(string format, params object[] args);
        void TraceWarning(string message);
        void TraceWarning(string format, params object[] args);
        void TraceError(string message);
        void TraceError(string format, params object[] args);
    }


    public interface IVMDMetadata
    {
        string MetaString { get; }
        string DisplayString { get; }
    }
}
