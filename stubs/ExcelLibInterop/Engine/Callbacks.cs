// Stand-in for the spreadsheet engine interop (ExcelLibInterop): the callback types through which the engine reports back to the front end.
using System;
using System.Collections.Generic;

namespace ExcelLibInterop
{
    public interface AsyncTaskCallback
    {
        bool Start();
        void SetError(int error);
        void End(bool result);
        ProgressBar Progress();
    }

    public interface ProgressBar
    {
        bool Start(string descr);
        bool SetDescription(string descr);
        bool Progress(double val);
        bool ChangeState(bool indetermined);
        void End();
    }

    public abstract class AsyncProgressTracker
    {
        public abstract bool Start(AsyncOperationType operation);
        public abstract bool Detail(string value);
        public abstract bool Increase(uint value);
        public abstract void Track();
        public abstract void Track(uint value);
        public abstract void Track(double value);
        public abstract bool Finish(bool succeeded);
    }

    // Hands the front end's answer to the engine's continuation.
    public class NBBoolAsyncResult
    {
        readonly Action<bool> done;
        internal NBBoolAsyncResult(Action<bool> done) => this.done = done;
        public void SetResult(bool value) => done(value);
    }

    public class NBIntAsyncResult
    {
        /// <summary>
        /// The value is dropped in this stub, unlike NBBoolAsyncResult, which hands it on to its
        /// continuation.
        /// </summary>
        public void SetResult(EMessageBoxResult value) { }
    }

    public class NBStringAsyncResult
    {
        /// <summary>
        /// The string is dropped here as well.
        /// </summary>
        public void SetResult(string value) { }
    }

    public class DocEventData
    {
        public int errCode { get; set; }
    }

    public abstract class EventsSubscriber
    {
        public abstract bool OnEvent(int EventType, DocEventData data, string docId);
        public abstract void Release();
    }

    public abstract class ICrashlytics
    {
        public abstract void sendEvent(string message, Dictionary<string, object> data);
    }

    public abstract class ResourceProviderBase
    {
        public abstract string LoadString(string key);
    }

    public abstract class PasswordProviderBase
    {
        public abstract string GetPassword(bool firstTry);
        public abstract void GetPasswordAsync(bool firstTry, NBStringAsyncResult result);
        public abstract void GetPasswordAsync(bool firstTry, string filePath, NBStringAsyncResult result);
    }

    public abstract class LogWriter
    {
        public abstract void WriteLog(string message);
    }

    public abstract class MainThreadTask
    {
        public abstract void Run();
    }

    public class LoadedDocumentData { }

    public class HTMLClipboardConverter { }

    // Plays back recorded command files; the stand-in records none, so nothing is ever loaded.
    public class JsonExecutor
    {
        public bool Load(string path) => false;
        public bool IsFinished() => true;
        public bool ExecNext() => false;
        public uint Ip() => 0;
        public void GoTo(uint ip) { }
        public List<string> GetCommands() => new List<string>();
    }
}
