// Stand-in for the measurement host's acquisition API assembly, which cannot be had here: the
// interfaces and enums that the plug-in implements or calls, and a plain node class that does the
// host's part of a node. No probe is attached: commands sent to a node are only kept.
using System;
using System.Collections.Generic;

namespace IPETRONIK.Shared.Types
{
    public enum ByteOrder
    {
        Intel
    }

    public enum MultiplexerType
    {
        None
    }
}

namespace IPETRONIK.IPEmotion.Acquisition.MalApi
{
    public interface IMalNode
    {
        List<IMalNode> ChildMalNodeList { get; }
        IMalNode ParentMalNode { get; }
        string Name { get; }
        IMalNodeExtension Extension { get; }
        object GetParameter(string name);
        void SetParameter(string name, object value);
        void AddStatusError(int code, string message);
        void RemoveStatus(int code);
        void ExecuteCommand(int command, int argument, byte[] payload);
    }

    public interface IMalNodeExtension
    {
        void InitAfterUserCreate();
        void InitAfterLoad();
        void CleanupBeforeUserDelete();
        IMalNode MalNode { get; set; }
    }

    public interface IMalConfigurationExtensionV2 : IMalNodeExtension
    {
        void PreDetectHardware();
        void PostDetectHardware();
        void PreInitHardware();
        void PostInitHardware();
        void PreResetHardware();
        void PostResetHardware();
        void PreSyncHardware();
        void PostSyncHardware();
        void PreExitConfiguration();
        void PostExitConfiguration();
        void PreStartAcquisition();
        void PostStartAcquisition();
        void PreStopAcquisition();
        void PostStopAcquisition();
    }

    public interface IMalDescription
    {
    }

    public interface IMalOptionExtension
    {
        string CallFunction(string functionName);
        IMalDescription MalDescription { get; set; }
    }

    public interface IMalCanDbExportExtension
    {
        string MessageName { get; }
        ushort MessageDlc { get; }
        uint CanId { get; }
        int StartBit { get; }
        int BitCount { get; }
        IPETRONIK.Shared.Types.ByteOrder ByteOrder { get; }
        ulong? MultiplexValue { get; }
        IPETRONIK.Shared.Types.MultiplexerType MultiplexerType { get; }
    }

    /// <summary>
    /// A node of the host's tree: it holds its extension, its parameters by name, its status
    /// errors by code and the commands sent to it.
    /// </summary>
    public class HostNode : IMalNode
    {
        public HostNode(string name, IMalNodeExtension extension, IMalNode parent)
        {
            Name = name;
            Extension = extension;
            ParentMalNode = parent;
            ChildMalNodeList = new List<IMalNode>();
            Parameters = new Dictionary<string, object>();
            StatusErrors = new Dictionary<int, string>();
            Commands = new List<Tuple<int, int, byte[]>>();
            extension.MalNode = this;
            if (parent != null)
                parent.ChildMalNodeList.Add(this);
        }

        public Dictionary<string, object> Parameters { get; private set; }

        public Dictionary<int, string> StatusErrors { get; private set; }

        public List<Tuple<int, int, byte[]>> Commands { get; private set; }

        #region IMalNode Members

        public List<IMalNode> ChildMalNodeList { get; private set; }

        public IMalNode ParentMalNode { get; private set; }

        public string Name { get; set; }

        public IMalNodeExtension Extension { get; private set; }

        public object GetParameter(string name)
        {
            object value;
            Parameters.TryGetValue(name, out value);
            return value;
        }

        public void SetParameter(string name, object value)
        {
            Parameters[name] = value;
        }

        public void AddStatusError(int code, string message)
        {
            StatusErrors[code] = message;
        }

        public void RemoveStatus(int code)
        {
            StatusErrors.Remove(code);
        }

        public void ExecuteCommand(int command, int argument, byte[] payload)
        {
            Commands.Add(Tuple.Create(command, argument, payload));
        }

        #endregion
    }
}
