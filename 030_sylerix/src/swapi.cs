/*
 * Binds the native swapi library for managing a storage service, and converts the data that
 * crosses the boundary in both directions. Most extern calls take the handle written by Connect
 * and return an Int32 status. Results come back as sequentially laid out classes whose field order
 * mirrors the native structures. Lists inside them are NativeArray objects that hold a native
 * count and pointer until their first GetArray call. That call unmarshals the items, frees the
 * native memory and swaps the pointer for a GCHandle to the managed array, which later calls
 * return and Dispose releases. Device lists go through UnmarshalDevice, which picks each item's
 * class, while HA partner parameters go the other way through the Marshal_ and MarshalFree_ pairs.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
#pragma warning disable CS0169    // Suppress warning about private fields/types never used
#pragma warning disable CS0649    // Suppress warning about unassigned fields

namespace sylerix
{
/// <summary>
/// All members are static, and the nested result types live inside this class, so outside code
/// refers to them as swapi.Device, swapi.NativeArray and so on.
/// </summary>
public static class swapi
{
	// Native methods
	private const Int32 SWOK = 0;
	/// <summary>
	/// These three take no handle or other argument, so the error they describe is not tied to any
	/// one connection in these signatures. With no CharSet on any DllImport here, C# defaults to
	/// Ansi, so every String parameter below is passed as an ANSI string.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwGetLastErrorCode")] public static extern Int32   GetLastErrorCode ();
	/// <summary>
	/// For a String return value, the interop marshaler copies the native string into a managed one
	/// and then releases the native buffer with CoTaskMemFree. The same holds for out String
	/// parameters such as GetHostName's hostname.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwGetLastErrorMessage")] public static extern String  GetLastErrorMessage ();
	[DllImport ("swapi", EntryPoint = "SwGetLastErrorMessageExtended")] public static extern String  GetLastErrorMessageExtended ();
	/// <summary>
	/// Connect starts a session: the handle it writes is the first argument of the handle-taking
	/// calls below, and it is given back through CloseHandle. Both timeouts are unsigned, so a
	/// negative value cannot be passed.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwConnect")] public static extern Int32   Connect (String addr, String login, String password, uint timeoutSend, uint timeoutRecv, out IntPtr handle);
	[DllImport ("swapi", EntryPoint = "SwCloseHandle")] public static extern Int32   CloseHandle (IntPtr handle);
	[DllImport ("swapi", EntryPoint = "SwGetHostName")] public static extern Int32   GetHostName (IntPtr handle, out String hostname);
	[DllImport ("swapi", EntryPoint = "SwGetVersionInfo")] public static extern Int32   GetVersionInfo (IntPtr handle, out ServiceInfoBanner info);
	[DllImport ("swapi", EntryPoint = "SwGetStoragePool")] public static extern Int32   GetStoragePool (IntPtr handle, out String path);
	[DllImport ("swapi", EntryPoint = "SwSetStoragePool")] public static extern Int32   SetStoragePool (IntPtr handle, String path);
	[DllImport ("swapi", EntryPoint = "SwGetSystemInfo")] public static extern Int32   GetSystemInfo (IntPtr handle, out SystemInfo info);
	/// <summary>
	/// LicenseInfo carries two embedded plugin lists, so the object it yields should be disposed
	/// after use so that their strings are freed.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwGetLicenseInfo")] public static extern Int32   GetLicenseInfo (IntPtr handle, out LicenseInfo license);
	[DllImport ("swapi", EntryPoint = "SwSetLicense")] public static extern Int32   SetLicense (IntPtr handle, String path);
	[DllImport ("swapi", EntryPoint = "SwRemoveLicense")] public static extern Int32   RemoveLicense (IntPtr handle);
	[DllImport ("swapi", EntryPoint = "SwCheckLicense")] public static extern Int32   CheckLicense (IntPtr handle, String path);
	[DllImport ("swapi", EntryPoint = "SwLicenseLimits")] public static extern Int32   LicenseLimits (IntPtr _handle, String _devicePluginName, out StorageLimits _limits);
	/// <summary>
	/// Lists such as the interfaces come back as a bare NativeArray, and the caller reads them with
	/// GetArray&lt;T&gt;. T must be the element class whose layout matches the native items,
	/// because the count and pointer carry no type information.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwGetNetInterfaces")] public static extern Int32   GetNetInterfaces (IntPtr handle, out NativeArray itfs);
	/// <summary>
	/// AclScope is declared as long, so it is passed as an 8-byte value in this call and in every
	/// ACL call below.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwGetDefaultACLPolicy")] public static extern Int32   GetDefaultACLPolicy (IntPtr handle, AclScope scope, out Boolean policy);
	[DllImport ("swapi", EntryPoint = "SwSetDefaultACLPolicy")] public static extern Int32   SetDefaultACLPolicy (IntPtr handle, AclScope scope, Boolean policy);
	/// <summary>
	/// Each string array is passed only as a pointer, so the native side learns each length from
	/// the count that follows it. For example, two sources go with countSrc 2. The position
	/// argument places the record in the order that OrderAclRecord can later change.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwAddAclRecord")] public static extern Int32   AddAclRecord (IntPtr handle, String name, String[] sources, uint countSrc, String[] destinations, uint countDst, AclScope scope, AclAction action, int position, String[] targets, uint countTargets);
	[DllImport ("swapi", EntryPoint = "SwRemoveAclRecord")] public static extern Int32   RemoveAclRecord (IntPtr handle, String id, AclScope scope);
	/// <summary>
	/// Unlike AddAclRecord, scope comes right after id and there is no position argument; the
	/// record's place is changed only through OrderAclRecord.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwUpdateAclRecord")] public static extern Int32   UpdateAclRecord (IntPtr handle, String id, AclScope scope, String name, String[] sources, uint countSrc, String[] destinations, uint countDst, AclAction action, String[] targets, uint countTargets);
	[DllImport ("swapi", EntryPoint = "SwOrderAclRecord")] public static extern Int32   OrderAclRecord (IntPtr handle, String id, AclScope scope, int position);
	[DllImport ("swapi", EntryPoint = "SwClearAclRecords")] public static extern Int32   ClearAclRecords (IntPtr handle, AclScope scope);
	[DllImport ("swapi", EntryPoint = "SwGetACLRecords")] public static extern Int32   GetACLRecords (IntPtr handle, AclScope scope, out NativeArray records);
	[DllImport ("swapi", EntryPoint = "SwAddChap")] public static extern Int32   AddChap (IntPtr handle, String target, String nameLocal, String secretLocal, String namePeer, String secretPeer);
	[DllImport ("swapi", EntryPoint = "SwRemoveChap")] public static extern Int32   RemoveChap (IntPtr handle, String id);
	[DllImport ("swapi", EntryPoint = "SwListChap")] public static extern Int32   ListChap (IntPtr handle, out NativeArray chaps);
	[DllImport ("swapi", EntryPoint = "SwSetHaAuthParams")] public static extern Int32   SetHaAuthParams (IntPtr handle, String device, String partner, AuthType type, String nameLocal, String secretLocal, String namePeer, String secretPeer);
	/// <summary>
	/// The DevicesArray holds pointers to device structures of differing kinds; reading it through
	/// DevicesArray.GetArray gives each item its derived class through UnmarshalDevice.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwGetDevices")] public static extern Int32   GetDevices (IntPtr handle, out DevicesArray device);
	[DllImport ("swapi", EntryPoint = "SwGetTargets")] public static extern Int32   GetTargets (IntPtr handle, out NativeArray targets);
	[DllImport ("swapi", EntryPoint = "SwListDir")] public static extern Int32   ListDir (IntPtr handle, String path, out NativeArray dirs);
	[DllImport ("swapi", EntryPoint = "SwDeleteFile")] public static extern Int32   DeleteFile (IntPtr handle, String path);
	/// <summary>
	/// Total and free come back as two separate out values; the DiskSize struct below has the same
	/// pair of fields if they need to be kept together.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwGetDiskSize")] public static extern Int32   GetDiskSize (IntPtr handle, String path, out ulong total, out ulong free);
	[DllImport ("swapi", EntryPoint = "SwGetDiskProps")] public static extern Int32   GetDiskProps (IntPtr handle, String path, out VolumeProps props);
	/// <summary>
	/// The new device is written back already typed as ImgDevice, so no dispatch through
	/// UnmarshalDevice takes place for it.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwCreateImageFileDevice")] public static extern Int32   CreateImageFileDevice (IntPtr handle, ulong size, String name, String location, SectorSize sector, 
			CacheMode cacheMode, ulong cacheSize, String cache2, out ImgDevice device);
	[DllImport ("swapi", EntryPoint = "SwCreateVtlDevice")] public static extern Int32   CreateVtlDevice (IntPtr handle, String pattern, String name, String location, Boolean fillSlots, out VtlDevice device);
	/// <summary>
	/// Only a status comes back; the created tapes are not written out, so a caller sees them
	/// through ListVtlTapes or ListVtlSlots.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwCreateVtlTape")] public static extern Int32   CreateVtlTape (IntPtr handle, String device, TapeType type, String barcode, String location, 
			Int32 count, ulong sizeInMbs, ulong dataFileSizeMaxInMBs, Boolean deduplication);
	[DllImport ("swapi", EntryPoint = "SwRemoveVtlTape")] public static extern Int32   RemoveVtlTape (IntPtr handle, String device, String barcode, Int32 slot);
	[DllImport ("swapi", EntryPoint = "SwInsertVtlTape")] public static extern Int32   InsertVtlTape (IntPtr handle, String device, String barcode, Int32 slot, String pathDirTapesLocation);
	/// <summary>
	/// These Boolean parameters have no MarshalAs, so each is passed as a 4-byte value, unlike the
	/// one-byte Boolean fields of the result classes.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwDeleteVtlTape")] public static extern Int32   DeleteVtlTape (IntPtr handle, String device, String barcode, Boolean deleteFiles, Boolean forget, Boolean deleteFromCloud);
	[DllImport ("swapi", EntryPoint = "SwWriteProtectVtlTape")] public static extern Int32   WriteProtectVtlTape (IntPtr handle, String device, String barcode, Boolean protect);
	[DllImport ("swapi", EntryPoint = "SwListVtlPatterns")] public static extern Int32   ListVtlPatterns (IntPtr handle, out VtlPatterns patterns);
	[DllImport ("swapi", EntryPoint = "SwListVtlTapes")] public static extern Int32   ListVtlTapes (IntPtr handle, String device, String path, String location, Boolean browseCloud, out ListTapesInfo tapes);
	[DllImport ("swapi", EntryPoint = "SwListVtlSlots")] public static extern Int32   ListVtlSlots (IntPtr handle, String device, out ListSlotsInfo slots);
	/// <summary>
	/// Each HaPartnerParams has to be converted with Marshal_ into HaPartnerParams_, whose channels
	/// member points to unmanaged memory, and count gives that array's length. After the call, each
	/// element goes to MarshalFree_. The marshaler keeps the ProgressProc delegate alive only for
	/// the duration of this call.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwCreateHaDevice")] public static extern Int32   CreateHaDevice (IntPtr handle, String storage, String name, String target, HaNodeType type, HaFailoverType failover,
			ChannelsHaPartner[] channels, uint countChannels, HaSettingsSyncJournal settingsSyncJournal,
			HaPartnerParams_[] @params, uint count, HaSyncType syncType, String syncSource, ProgressProc callback, out HaDevice device);
	/// <summary>
	/// Takes one HaPartnerParams_ built with Marshal_, to be freed with MarshalFree_ afterwards.
	/// The HaPartner it writes owns two channel lists and should be disposed.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwAddHaPartner")] public static extern Int32   AddHaPartner (IntPtr handle, String device, ChannelsHaPartner[] channelsToNewPartner, uint countChannelsToNewPartner,
			HaSettingsSyncJournal settingsSyncJournal, HaPartnerParams_ @params, out HaPartner partner);
	/// <summary>
	/// targets and countTargets follow the same array-plus-length rule as the ACL calls: the count
	/// is the only length the native side receives.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwRemoveHaPartners")] public static extern Int32   RemoveHaPartners (IntPtr handle, String device, String[] targets, uint countTargets, Boolean removeData);
	[DllImport ("swapi", EntryPoint = "SwAddHaPartnerChannel")] public static extern Int32   AddHaPartnerChannel (IntPtr handle, String device, String iqn, String ip, UInt16 port, HaChannelType type, ulong priority);
	[DllImport ("swapi", EntryPoint = "SwRemoveHaPartnerChannel")] public static extern Int32   RemoveHaPartnerChannel (IntPtr handle, String device, String iqn, String ip, UInt16 port, HaChannelType type);
	/// <summary>
	/// The Target written here embeds a list of device names, so it should be disposed after use.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwCreateTarget")] public static extern Int32   CreateTarget (IntPtr handle, String alias, String iqn, out Target target);
	[DllImport ("swapi", EntryPoint = "SwRemoveTarget")] public static extern Int32   RemoveTarget (IntPtr handle, String name, Boolean force);
	/// <summary>
	/// The sessions come back as a NativeArrayStr: the first GetArray copies the strings and frees
	/// each native string.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwGetTargetSessions")] public static extern Int32   GetTargetSessions (IntPtr handle, String target, out NativeArrayStr arr);
	[DllImport ("swapi", EntryPoint = "SwDisconnectInitiator")] public static extern Int32   DisconnectInitiator (IntPtr handle, String target, String iqnInitiator);
	[DllImport ("swapi", EntryPoint = "SwTargetAttachDevice")] public static extern Int32   TargetAttachDevice (IntPtr handle, String target, String device);
	[DllImport ("swapi", EntryPoint = "SwTargetDetachDevice")] public static extern Int32   TargetDetachDevice (IntPtr handle, String target, String device);
	[DllImport ("swapi", EntryPoint = "SwRemoveDevice")] public static extern Int32   RemoveDevice (IntPtr handle, String name, Boolean removeData, Boolean force);
	[DllImport ("swapi", EntryPoint = "SwResizeDevice")] public static extern Int32   ResizeDevice (IntPtr handle, String name, ulong newSize);
	[DllImport ("swapi", EntryPoint = "SwModifySettingsSyncJournal")] public static extern Int32   ModifySettingsSyncJournal (IntPtr handle, String device, TypeSyncJournal typeJournal, TypeSyncStrategy typeStrategy, String[] pathes, uint count);
	/// <summary>
	/// The idCmd written here is what IsCompletedSwitchMaintenanceMode expects. The two calls are
	/// therefore made in that order with the same device name, and completed reports whether the
	/// switch has finished.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwSwitchMaintenanceMode")] public static extern Int32   SwitchMaintenanceMode (IntPtr handle, String device, Boolean on, Boolean force, out ulong idCmd);
	[DllImport ("swapi", EntryPoint = "SwIsCompletedSwitchMaintenanceMode")] public static extern Int32   IsCompletedSwitchMaintenanceMode (IntPtr handle, String device, ulong idCmd, out Boolean completed);
	/// <summary>
	/// The argument is unsigned and no range check happens on the managed side before it is passed.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwSetSyncPriority")] public static extern Int32   SetSyncPriority (IntPtr handle, String device, uint syncShareInPercentage);
	[DllImport ("swapi", EntryPoint = "SwMarkSynchronized")] public static extern Int32   MarkSynchronized (IntPtr handle, String device);
	[DllImport ("swapi", EntryPoint = "SwGetDeviceParam")] public static extern Int32   GetDeviceParam (IntPtr handle, String name, String param, out String value);
	[DllImport ("swapi", EntryPoint = "SwGetHaPartners")] public static extern Int32   GetHaPartners (IntPtr handle, String device, out NativeArray partners);
	[DllImport ("swapi", EntryPoint = "SwSyncHaDevice")] public static extern Int32   SyncHaDevice (IntPtr handle, String device, HaSyncType type, String source);
	/// <summary>
	/// SetLogger and ReadLicenseFile take no connection handle. The function pointer made from a
	/// LoggerProc does not keep the delegate alive. If the library calls it after SetLogger
	/// returns, the caller must hold a reference to that same delegate instance for as long as
	/// logging stays set.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwSetLogger")] public static extern Int32   SetLogger (LogLevel level, LoggerProc callback);
	/// <summary>
	/// The LicenseFileInfo it writes holds two lists of key/value pairs and should be disposed once
	/// the dictionaries have been read.
	/// </summary>
	[DllImport ("swapi", EntryPoint = "SwReadLicenseFile")] public static extern Int32   ReadLicenseFile (String path, Boolean verify, out LicenseFileInfo info);

	/// <summary>
	/// Turns one native device structure into the matching managed class. It reads the state field
	/// at the offset the marshaler computes for Device: a Closing device is read as the base Device
	/// only, and otherwise the type field picks the derived class. Every derived class starts with
	/// Device's fields, so both offsets hold in every variant.
	/// </summary>
	private static Device UnmarshalDevice (IntPtr ptr)
	{
		// Stays null when the type value matches no case, which leads to the exception at the end.
		Type structType = null;
		// OffsetOf looks fields up by name, so renaming Device.state or Device.type fails here at
		// run time with an ArgumentException, not at compile time. ReadInt32 reads the first four
		// bytes of these 8-byte enum fields.
		if (Marshal.ReadInt32 (ptr, (int)Marshal.OffsetOf<Device>("state")) == (int)DeviceState.Closing)
				structType = typeof(Device);
		else
			switch ((DeviceType)Marshal.ReadInt32 (ptr, (int)Marshal.OffsetOf<Device>("type"))) {
				// Each case names the class whose sequential layout matches that device kind. A
				// new DeviceType member needs its own case here, or reading it ends in the
				// exception below.
				case DeviceType.ImageFile:
					structType = typeof(ImgDevice);
					break;
				case DeviceType.LSFS:
					structType = typeof(LsfsDevice);
					break;
				case DeviceType.RAM:
					structType = typeof(RamDisk);
					break;
				case DeviceType.LWC:
					structType = typeof(LwcDevice);
					break;
				case DeviceType.HA:
					structType = typeof(HaDevice);
					break;
				case DeviceType.VTL:
					structType = typeof(VtlDevice);
					break;
				case DeviceType.DiskBridge:
					structType = typeof(DiskBridge);
					break;
				case DeviceType.Control:
					structType = typeof(ControlDevice);
					break;
				case DeviceType.VirtualDVD:
					structType = typeof(VirtualDvd);
					break;
				// The three SPTI kinds have no class of their own and are read with the common
				// Device fields only.
				case DeviceType.SPTIDisk:
				case DeviceType.SPTIDvd:
				case DeviceType.SPTIUnknown:
					structType = typeof(Device);
					break;
			}
		if (structType != null) {
			// PtrToStructure copies the fields, strings included, into a new managed object.
			// DestroyStructure then frees the unmanaged memory those fields referred to, such as
			// the native strings. The count and pointer pairs of embedded lists are plain integers
			// to the marshaler, so their items remain native until the list is read. The structure
			// block itself is freed afterwards by DevicesArray.GetArray.
			object ret = Marshal.PtrToStructure (ptr, structType);
			Marshal.DestroyStructure (ptr, structType);
			return (Device)ret;
		}
		// Reached only when the type value falls outside every case above.
		throw new Exception ("SYLERIX: Unknown device type");
	}
	// Simple types
	public static ChannelsHaPartner_ Marshal_ (ChannelsHaPartner _c)
	{
		// Both strings are copied into fresh ANSI buffers from the HGlobal heap. The caller owns
		// them and passes the result to MarshalFree_.
		ChannelsHaPartner_ c;
		c.iqn = Marshal.StringToHGlobalAnsi (_c.iqn);
		c.channels = Marshal.StringToHGlobalAnsi (_c.channels);
		return c;
	}
	/// <summary>
	/// Must be called once for each Marshal_ result. The struct is passed by value and its pointers
	/// are not cleared, so a second call would free the same buffers again.
	/// </summary>
	public static void MarshalFree_ (ChannelsHaPartner_ _c)
	{
		Marshal.FreeHGlobal (_c.iqn);
		Marshal.FreeHGlobal (_c.channels);
	}

	// Complex types
	public static HaPartnerParams_ Marshal_ (HaPartnerParams _p)
	{
		// The string members stay managed strings, which the interop marshaler converts during the
		// call; only the channel list needs manual allocation.
		HaPartnerParams_ p;
		p.addr = _p.addr;
		p.user = _p.user;
		p.password = _p.password;
		p.name = _p.name;
		p.storage = _p.storage;
		p.location = _p.location;
		p.target = _p.target;
		p.type = _p.type;
		p.pathDirSyncJournal = _p.pathDirSyncJournal;
		// qnt records how many channel records follow, and MarshalFree_ uses it to walk the block.
		// A null channels array throws a NullReferenceException here.
		p.qnt = (uint)_p.channels.Length;
		// One block holds the records back to back. For example, three channels with a 16-byte
		// ChannelsHaPartner_ in a 64-bit process take 48 bytes, at offsets 0, 16 and 32.
		p.channels = Marshal.AllocHGlobal (Marshal.SizeOf (typeof(ChannelsHaPartner_)) * _p.channels.Length);
		var cptr = p.channels;
		foreach (var val in _p.channels) {
			// fDeleteOld is false because the block is fresh and holds no earlier structure to
			// destroy. The two strings of each record are allocated by the single-channel Marshal_
			// overload.
			Marshal.StructureToPtr (Marshal_ (val), cptr, false);
			cptr += Marshal.SizeOf (typeof(ChannelsHaPartner_));
		}
		return p;
	}
	public static void MarshalFree_ (HaPartnerParams_ _p)
	{
		// Walks the block with the same stride as Marshal_, reading each record back to free its
		// two strings. The block itself is freed only after that, since freeing it first would
		// lose those pointers.
		var cptr = _p.channels;
		for (int i = 0; i < _p.qnt; i++) {
			MarshalFree_ ((ChannelsHaPartner_)Marshal.PtrToStructure (cptr, typeof(ChannelsHaPartner_)));
			cptr += Marshal.SizeOf (typeof(ChannelsHaPartner_));
		}
		Marshal.FreeHGlobal (_p.channels);
	}
	// Helper types
	[StructLayout (LayoutKind.Sequential)]			public class StringsVB : NativeArrayStr {}
	/// <summary>
	/// These string-list classes add no fields; they are NativeArrayStr under separate names and
	/// behave exactly like it.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class StringsSC : NativeArrayStr {}
	[StructLayout (LayoutKind.Sequential)]			public class StringsComma : NativeArrayStr {}
	// Devices
	[StructLayout (LayoutKind.Sequential)]			public class ScsiInquiry : NativeObject { public readonly String vendorId, productId, productRev; }

	/// <summary>
	/// Base layout shared by every device kind: derived classes append their fields after these, so
	/// the order and types here fix the offsets that UnmarshalDevice reads. The one-byte MarshalAs
	/// on Boolean fields matters, because a Boolean field defaults to 4 bytes and would shift every
	/// later field.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class Device : NativeObject
	{
		public readonly String name, id;
		/// <summary>
		/// Enum fields declared as long take eight bytes each in the native layout.
		/// </summary>
		public readonly DeviceType type;
		public readonly DeviceBusType busType;
		public readonly String serialId, eui64Id, naa64Id, header;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean mounted;
		public readonly String targetName, targetId;
		public readonly String parent, storage;
		/// <summary>
		/// UnmarshalDevice reads this field first; a Closing value makes it skip the type switch.
		/// </summary>
		public readonly DeviceState state;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean reservation;
		public readonly Int32 numaNode;
		public readonly Int32 adapter, bus, scsiLun;
	}

	/// <summary>
	/// Image-file fields follow the base Device fields; CreateImageFileDevice writes this type
	/// directly.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class ImgDevice : Device
	{
		public readonly String file;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean buffering, async, readOnly;
		public readonly ImgState imgState;
		public readonly UInt32 sizeLow, sizeHigh;
		public readonly SectorSize logicalSector, physicalSector;
		public readonly CacheMode cacheMode;
		public readonly ulong cacheSize;
		public readonly UInt32 cacheExp, cacheUsage, cacheHits;
		public readonly CacheMode cacheMode2;
		public readonly ulong cacheSize2;
		public readonly UInt32 cacheUsage2, cacheHits2;
	}

	// VTL
	[StructLayout (LayoutKind.Sequential)]			public class OfflineShelf : NativeObject
	{
		public readonly String barcode;
		/// <summary>
		/// A plain long rather than OfflineShelfState, so its bits can be tested against that
		/// enum's masks. For example, 0x101 gives LOCATION_LOCAL under LOCATION_MASK and UPLOADING
		/// under JOB_MASK.
		/// </summary>
		public readonly long state;
		public readonly String replicationStatus;
		public readonly String type;
		public readonly String size;
		public readonly String used;
		public readonly String path;
	}
	/// <summary>
	/// Typed list of OfflineShelf items: GetArray names the element type so the native items are
	/// read with OfflineShelf's size and layout.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class OfflineShelfList : NativeArray
	{
		public OfflineShelf[] GetArray () { return GetArray<OfflineShelf> (); }
		/// <summary>
		/// Overrides the base so that a list never read is unmarshaled as OfflineShelf. The base
		/// would call GetArray&lt;NativeObject&gt; and step through the native items with
		/// NativeObject's size.
		/// </summary>
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				// A zero pointer means the list was already disposed, so a second Dispose returns
				// here.
				if (this.ptr == IntPtr.Zero)
					return;
				foreach (OfflineShelf r in GetArray ())
					r.Dispose (disposing);
				// GetArray has by now replaced the native pointer with a GCHandle, so freeing that
				// handle releases the managed array; the native block was freed during conversion.
				GCHandle.FromIntPtr (this.ptr).Free ();
				this.ptr = IntPtr.Zero;
			}
		}
	}
	[StructLayout (LayoutKind.Sequential)]			public class TapeInfo : NativeObject
	{
		public readonly String location;
		public readonly String barcode;
		public readonly String type;
		public readonly String used;
		public readonly String size;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean deduplication;
		public readonly String dedupRatio;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean removable;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean writeProtected;
		public readonly String path;
	}
	/// <summary>
	/// Same pattern as OfflineShelfList, with TapeInfo as the element type.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class TapesInfoList : NativeArray
	{
		public TapeInfo[] GetArray () { return GetArray<TapeInfo> (); }
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				if (this.ptr == IntPtr.Zero)
					return;
				foreach (TapeInfo r in GetArray ())
					r.Dispose (disposing);
				GCHandle.FromIntPtr (this.ptr).Free ();
				this.ptr = IntPtr.Zero;
			}
		}
	}
	/// <summary>
	/// The two list fields sit between slotsavailable and tapesfree in the native layout, each as a
	/// count and pointer pair. They are private and reached only through the properties that
	/// convert them.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)] public class VtlDevice : Device
	{
		public readonly String tapespath;
		public readonly Int32 driveType, slotstrans, slotsdrive, slotsimpexp, slotsstorage, slotsavailable;
		OfflineShelfList _offlineshelf;
		TapesInfoList _tapesinfo;
		/// <summary>
		/// After the first access each property returns the array cached in the GCHandle; after
		/// Dispose it returns a new empty array.
		/// </summary>
		public OfflineShelf[] offlineshelf { get { return _offlineshelf.GetArray (); } }
		public TapeInfo[] tapesinfo { get { return _tapesinfo.GetArray (); } }
		public readonly Int32 tapesfree, tapesincloud, cloudreplicatorready;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean createTapeOnExport;
		public readonly String awskey, awsregion, awssecretkey, awsbucket, serviceurl;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean awsready;
		public readonly Int32 replicationtarget, timestart, timeglassier, timearchieve, timedelete;
		/// <summary>
		/// Releases both embedded lists and their items. The disposing flag is passed through but
		/// has no other effect here.
		/// </summary>
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				_offlineshelf.Dispose (disposing);
				_tapesinfo.Dispose (disposing);
			}
		}
	}
	/// <summary>
	/// The native result holds only a string list, which patterns converts and caches on first
	/// read.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class VtlPatterns : NativeObject
	{
		private readonly StringsComma _patterns;
		public String[] patterns { get { return _patterns.GetArray (); } }
		public override void Dispose (Boolean disposing)
		{
			lock (this)
				_patterns.Dispose (disposing);
		}
	}
	/// <summary>
	/// Two independent string lists: each converts on its own first access, and both are released
	/// on Dispose.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class ListTapesInfo : NativeObject
	{
		readonly StringsComma _alltapes;
		readonly StringsComma _tapesinuse;
		public String[] alltapes { get { return _alltapes.GetArray (); } }
		public String[] tapesinuse { get { return _tapesinuse.GetArray (); } }
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				_alltapes.Dispose (disposing);
				_tapesinuse.Dispose (disposing);
			}
		}
	}
	[StructLayout (LayoutKind.Sequential)]			public class SlotInfo : NativeObject
	{
		public readonly SlotType type;
		public readonly String barcode, name;
	}
	/// <summary>
	/// A key/value item read inline from native array memory. val is a class-typed field, so it is
	/// marshaled as a nested structure rather than as a pointer.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class SlotsInfoItem
	{
		public readonly Int32 key;
		public readonly SlotInfo val;
	}
	/// <summary>
	/// Has no Dispose override, so disposal falls to NativeArray.Dispose.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class SlotsInfo : NativeArray
	{
		public SlotsInfoItem[] GetArray () { return GetArray<SlotsInfoItem> (); }
	}
	/// <summary>
	/// count is a separate native field in front of the slot list and is not derived from it.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class ListSlotsInfo : NativeObject
	{
		public readonly Int32 count;
		private readonly SlotsInfo _slots;
		public SlotsInfoItem[] slots { get { return _slots.GetArray (); } }
		public override void Dispose (Boolean disposing)
		{
			lock (this)
				_slots.Dispose (disposing);
		}
	}

	/// <summary>
	/// Another block-device layout that appends its size and cache fields to the base Device
	/// fields.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class LwcDevice : Device
	{
		public readonly UInt64 flags;
		public readonly String DataPath;
		public readonly String page;
		public readonly String mapping;
		public readonly String clock;
		public readonly UInt32 sizeLow, sizeHigh;
		public readonly SectorSize logicalSector, physicalSector;
		public readonly CacheMode cacheMode;
		public readonly ulong cacheSize;
		public readonly UInt32 cacheExp, cacheUsage, cacheHits;
		public readonly CacheMode cacheMode2;
		public readonly ulong cacheSize2;
		public readonly UInt32 cacheUsage2, cacheHits2;
	}
	/// <summary>
	/// size is a single 32-bit value, unlike the sizeLow and sizeHigh pair of the other
	/// block-device classes.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class RamDisk : Device
	{
		public readonly UInt32 size;
		public readonly SectorSize logicalSector, physicalSector;
	}

	/// <summary>
	/// Covers sync progress, maintenance mode, ALUA state and tracker fields, followed by size and
	/// cache fields. CreateHaDevice writes this type directly.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class HaDevice : Device
	{
		public readonly String haSerialId;
		public readonly HaSyncStatus syncStatus;
		public readonly UInt32 syncPercent;
		public readonly HaSyncType syncType;
		public readonly UInt32 syncTimeElaps, syncTimeEstim;
		public readonly UInt32 priority;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean removedFromPartners, storageExtend, storageSnapshot;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean storageReady, storageReadonly, SMISHidden;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean autosync, waitingAutosync;
		public readonly UInt32 autosyncPriority;
		public readonly HaMnModeStatus maintenanceMode;
		public readonly UInt32 syncTrafficShare;
		public readonly HaAluaAccState aluaGroupState;
		// -- Tracker status
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean tracker, trackerFrozen;
		public readonly String trackerStorage;
		public readonly ulong trackerMountTime;
		public readonly String trackerMountSnapshot;
		public readonly HaReplStatus trackerStatus;
		public readonly UInt32 trackerPending;
		public readonly ulong trackerReplicated, trackerReplicating, trackerScheduled;
		// --
		public readonly HaNodeType nodeType;
		public readonly UInt32 sizeLow, sizeHigh;
		public readonly SectorSize logicalSector, physicalSector;
		public readonly CacheMode cacheMode;
		public readonly ulong cacheSize;
		public readonly UInt32 cacheExp;
		public readonly UInt32 partnersCount;
		public readonly HaFailoverType failoverType;
		public readonly String pathDirSyncJournal;
		public readonly TypeSyncStrategy typeSyncStrategy;
	}
	/// <summary>
	/// Four 16-bit parts, marshaled inline wherever an IpAddress field appears, as in HaChannelInfo
	/// and HaChannel.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class IpAddress : NativeObject { public readonly Int16 b1, b2, b3, b4; }
	/// <summary>
	/// Pack = 8 limits the alignment of each field to at most eight bytes, which fixes the padding
	/// around port and valid.
	/// </summary>
	[StructLayout (LayoutKind.Sequential, Pack = 8)]		public class HaChannelInfo : NativeObject
	{
		public readonly IpAddress ip;
		public readonly UInt16 port;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean valid;
	}
	/// <summary>
	/// Same conversion and disposal pattern as OfflineShelfList, with HaChannelInfo as the element
	/// type.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class HaPartChannelsInfo : NativeArray
	{
		public HaChannelInfo[] GetArray () { return GetArray<HaChannelInfo> (); }
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				if (this.ptr == IntPtr.Zero)
					return;
				foreach (HaChannelInfo r in GetArray ())
					r.Dispose (disposing);
				GCHandle.FromIntPtr (this.ptr).Free ();
				this.ptr = IntPtr.Zero;
			}
		}
	}
	/// <summary>
	/// Holds two embedded channel lists, syncChannels and hbChannels, each converted on first read
	/// and freed together in Dispose.
	/// </summary>
	[StructLayout (LayoutKind.Sequential, Pack = 8)]		public class HaPartner : NativeObject
	{
		public readonly String target;
		public readonly UInt32 priority;
		public readonly HaNodeType type;
		public readonly String storageType;
		HaPartChannelsInfo _syncChannels;
		public HaChannelInfo[] syncChannels { get { return _syncChannels.GetArray (); } }
		HaPartChannelsInfo _hbChannels;
		public HaChannelInfo[] hbChannels { get { return _hbChannels.GetArray (); } }
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean syncConnection, hbConnection, syncChannel, hbChannel;
		public readonly HaSyncStatus syncStatus;
		public readonly uint syncPercent;
		public readonly HaSyncType syncType;
		public readonly UInt32 syncTimeElaps, syncTimeEstim;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean trackerFrozen;
		public readonly String trackerStorage;
		public readonly ulong trackerMountTime;
		public readonly String trackerMountSnapshot;
		public readonly AuthType authType;
		public readonly String chapLogin, chapPassword, mutualChapName, mutualChapSecret;
		public readonly TypeSyncJournal typeSyncJournal;
		public readonly String pathSyncJournal, pathDirSyncJournalRemote;
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				_syncChannels.Dispose (disposing);
				_hbChannels.Dispose (disposing);
			}
		}
	}

	// LSFS
	[StructLayout (LayoutKind.Sequential)]			public class LsfsActionsItem
	{
		/// <summary>
		/// key is marshaled as a pointer to a native string. val is a bool without MarshalAs, so it
		/// takes four bytes here, unlike the one-byte Boolean fields elsewhere.
		/// </summary>
		public readonly string key;
		public readonly bool val;
	}
	/// <summary>
	/// No Dispose override and no NativeObject items, so disposal falls to NativeArray.Dispose.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class LsfsActions : NativeArray
	{
		public LsfsActionsItem[] GetArray () { return GetArray<LsfsActionsItem> (); }
	}
	/// <summary>
	/// _actions is the only list in this layout and sits between metadataPath and DataCacheSize.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class LsfsDevice : Device
	{
		public readonly LsfsMountStatus mountStatus;
		public readonly UInt32 mountProgress;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean snapshotsDisabled;
		public readonly String dataPath, metadataPath;
		private readonly LsfsActions _actions;
		public LsfsActionsItem[] actions { get { return _actions.GetArray (); } }
		public readonly ulong DataCacheSize, MetadataCacheSize;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean CacheMetadata, VerifyData, SupportDeletion;
		public readonly UInt32 BlockSize;
		public readonly LsfsHashType HashType;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean IsReplicationRunning;
		public readonly String ReplicaDataPath;
		public readonly LsfsReplState ReplicaDataState;
		public readonly LsfsDeviceMode mode;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean IsReplicaOffLine, AutoDefrag;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean DeduplicationEnabled;
		public readonly Int32 lun;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean IsDeviceASnapshot;
		public readonly String LastSnapshotID;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean SnapshotInProgress;
		public readonly UInt32 SnapshotOffset;
		public readonly String SnapshotName, SnapshotDescription;
		public readonly ulong SnapshotTime;
		public readonly String DedupRatio;
		public readonly UInt32 DeviceFragmentationRatio;
		public readonly ulong DevicePhysicalSize, DeviceUserDataSize, DeviceMetadataSize;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean IsDefragExecuted;
		public readonly UInt32 DefragProgress;
		public readonly CacheMode PMCacheMode;
		public readonly Int32 PMCacheSizeMB;
		public readonly UInt32 NumberOfWorkerThreads;
		public readonly String PerformanceHealthStatus;
		public readonly UInt32 sizeLow, sizeHigh;
		public readonly SectorSize logicalSector, physicalSector;
		public readonly CacheMode cacheMode;
		public readonly ulong cacheSize;
		public readonly UInt32 cacheExp, cacheUsage, cacheHits;
		public readonly CacheMode cacheMode2;
		public readonly ulong cacheSize2;
		public readonly UInt32 cacheUsage2, cacheHits2;
		public override void Dispose (Boolean disposing)
		{
			lock (this)
				_actions.Dispose (disposing);
		}
	}

	// SPTI
	[StructLayout (LayoutKind.Sequential)]			public class DiskBridge : Device { }
	/// <summary>
	/// These kinds add no fields: they are read with the base layout but keep a class of their own
	/// that callers can test against.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class ControlDevice : Device { }
	/// <summary>
	/// Virtual DVD fields follow the base Device fields.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class VirtualDvd : Device
	{
		public readonly String file, dvdType;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean buffering;
		public readonly String share;
		public readonly UInt32 sessions;
	}

	[StructLayout (LayoutKind.Sequential)]			public class StrList : NativeArrayStr { }
	/// <summary>
	/// _devices lies between numaNode and luns in the native layout, and devices returns its
	/// strings, converted and cached on first read.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class Target : NativeObject
	{
		public readonly String name, id;
		public readonly String alias;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean clustered;
		public readonly Int32 numaNode;
		StrList _devices;
		public String[] devices { get { return _devices.GetArray (); } }
		public readonly String luns;
		public readonly Int32 targetLun;
		public readonly String targetLunId;
		public readonly String eui64Id, naa64Id;
		public readonly String deviceId, deviceLun, lunNumaNode;
		public override void Dispose (Boolean disposing)
		{
			lock (this)
				_devices.Dispose (disposing);
		}
	}
	/// <summary>
	/// Holds only strings, so once the marshaler has copied them nothing is left to release. It
	/// also appears inline at the start of LicenseInfo.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class ServiceInfoBanner : NativeObject
	{
		public readonly String descr, version, build, type, platform;
	}
	[StructLayout (LayoutKind.Sequential)]			public class PluginsList : NativeArrayStr { }
	/// <summary>
	/// serviceInfo is embedded inline as a nested structure. The two plugin lists are released by
	/// Dispose.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class LicenseInfo : NativeObject
	{
		public readonly ServiceInfoBanner serviceInfo;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean valid;
		public readonly String machineId;
		public readonly UInt32 id;
		public readonly String name, org, issuer;
		public readonly LicenseType type;
		public readonly int hosts;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean free, trial, nfr;
		public readonly String expDate, asmExpDate;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean asmExpired;
		public readonly String psExpDate, psExpired;
		public readonly String flagsText;
		private readonly PluginsList _plugins;
		public String[] plugins { get { return _plugins.GetArray (); } }
		private readonly PluginsList _pluginsUnlim;
		public String[] pluginsUnlim { get { return _pluginsUnlim.GetArray (); } }
		public readonly int adapters, processors;
		public readonly ulong maxStorageMB, attachedStorageMB;
		public readonly int servers, majorVersion, minorVersion;
		public readonly String signature;
		public readonly int activeCount;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean guiManagement, guiMonitoring, webFilesharesAllowed;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean webVcenterpluginAllowed, webBackuprepoAllowed, webSpdkNvmf;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean webSwVsan, webVtlAllowed, webHaAllowed;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean isLocalConnectionForbidden;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean isLocalHypervisorForbidden, isLocalHypervisorDetected;
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				_plugins.Dispose (disposing);
				_pluginsUnlim.Dispose (disposing);
			}
		}
	}
	// HA management
	[StructLayout (LayoutKind.Sequential)]			public class HaChannel : NativeObject
	{
		/// <summary>
		/// The address is embedded inline, followed by the 8-byte channel type, the port and the
		/// priority.
		/// </summary>
		public readonly IpAddress ip;
		public readonly HaChannelType type;
		public readonly UInt16 port;
		public readonly Int32 priority;
	}
	/// <summary>
	/// Same conversion and disposal pattern as OfflineShelfList, with HaChannel as the element
	/// type.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class HaChannelsList : NativeArray
	{
		public HaChannel[] GetArray () { return GetArray<HaChannel> (); }
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				if (this.ptr == IntPtr.Zero)
					return;
				foreach (HaChannel r in GetArray ())
					r.Dispose (disposing);
				GCHandle.FromIntPtr (this.ptr).Free ();
				this.ptr = IntPtr.Zero;
			}
		}
	}
	/// <summary>
	/// The key/value item classes from here on are read inline from NativeArray memory. None
	/// derives from NativeObject, and only HaPartChannelsItem embeds a list of its own.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class HaPartPriosItem { public readonly int key, val; }
	[StructLayout (LayoutKind.Sequential)]			public class HaPartPrios : NativeArray
	{
		public HaPartPriosItem[] GetArray () { return GetArray<HaPartPriosItem> (); }
	}
	[StructLayout (LayoutKind.Sequential)]			public class HaPartTypesItem { public readonly int key; public readonly HaNodeType val;}
	[StructLayout (LayoutKind.Sequential)]			public class HaPartTypes : NativeArray
	{
		public HaPartTypesItem[] GetArray () { return GetArray<HaPartTypesItem> (); }
	}
	[StructLayout (LayoutKind.Sequential)]			public class HaPartTargetsItem { public readonly int key; public readonly String val; }
	/// <summary>
	/// Offers no typed GetArray; its items are read through the base as
	/// GetArray&lt;HaPartTargetsItem&gt;.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class HaPartTargets : NativeArray
	{
	}
	/// <summary>
	/// val embeds a whole channel list per key, so each item read gives a HaChannelsList whose
	/// pointer is still native until its own GetArray runs.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class HaPartChannelsItem { public readonly int key; public readonly HaChannelsList val; }
	[StructLayout (LayoutKind.Sequential)]			public class HaPartChannels : NativeArray
	{
		public HaPartChannelsItem[] GetArray () { return GetArray<HaPartChannelsItem> (); }
	}
	[StructLayout (LayoutKind.Sequential)]			public class HaPartAuthTypesItem { public readonly int key; public readonly AuthType val; }
	[StructLayout (LayoutKind.Sequential)]			public class HaPartAuthTypes : NativeArray
	{
		public HaPartAuthTypesItem[] GetArray () { return GetArray<HaPartAuthTypesItem> (); }
	}
	[StructLayout (LayoutKind.Sequential)]			public class HaPartAuthDataItem { public readonly int key; public readonly String val; }
	/// <summary>
	/// Like HaPartTargets, it relies on the base GetArray&lt;T&gt; with HaPartAuthDataItem as T.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class HaPartAuthData : NativeArray
	{
	}
	[StructLayout (LayoutKind.Sequential)]			public class HaTypeSyncJournalItem { public readonly int key; public readonly TypeSyncJournal val; }
	[StructLayout (LayoutKind.Sequential)]			public class HaTypeSyncJournal : NativeArray
	{
		public HaTypeSyncJournalItem[] GetArray () { return GetArray<HaTypeSyncJournalItem> (); }
	}
	[StructLayout (LayoutKind.Sequential)]			public class HaTypeSyncStrategyItem { public readonly int key; public readonly TypeSyncStrategy val; }
	[StructLayout (LayoutKind.Sequential)]			public class HaTypeSyncStrategy : NativeArray
	{
		public HaTypeSyncStrategyItem[] GetArray () { return GetArray<HaTypeSyncStrategyItem> (); }
	}
	[StructLayout (LayoutKind.Sequential)]			public class HaPathSyncJournalItem { public readonly int key; public readonly String val; }
	/// <summary>
	/// Again no typed accessor; items are read with GetArray&lt;HaPathSyncJournalItem&gt;.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class HaPathSyncJournal : NativeArray
	{
	}
	[StructLayout (LayoutKind.Sequential)]			public class CmdPending : NativeObject { public readonly ulong id; }
	[StructLayout (LayoutKind.Sequential)]			public class SystemInfo : NativeObject
	{
		public readonly String arch;                          // Architecture (e.g. x86/x64)
		public readonly ushort cpuCount;                       // Number of CPUs installed
		public readonly ushort osVersionMaj;                   // OS version - major
		public readonly ushort osVersionMin;                   // OS version - minor
		public readonly UInt32 build;                         // OS build number
		public readonly String servicePack;                   // Service pack version
		public readonly ulong ramTotal;
		public readonly ulong ramAvailMB;                     // Available RAM in megabytes
		public readonly ulong time;
	}
	/// <summary>
	/// One network interface: address and mask as strings, a 16-bit port, a 64-bit speed and the
	/// mac string.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class NetInterface : NativeObject
	{
		public readonly String ip, mask;
		public readonly UInt16 port;
		public readonly ulong speed;
		public readonly String mac;
	}
	[StructLayout (LayoutKind.Sequential)]			public class AddrPort : NativeObject { public readonly IpAddress addr; public readonly UInt16 port; }
	[StructLayout (LayoutKind.Sequential)]			public class StarPackContainerInfo : NativeObject
	{
		public readonly String path;            // Container full path and name
		public readonly int lun;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean readOnly;        // True if read-only
		public readonly ulong size;             // Container file size
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean mounted;         // True if container is mounted
		public readonly String deviceName;      // Name of mounted device
	}
	[StructLayout (LayoutKind.Sequential)]			public class NumaNodeInfo : NativeObject
	{
		public readonly UInt16 node;  // NUMA node
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean valid;
		public readonly UInt16 cores; // Cores count
	}
	/// <summary>
	/// Written by GetDiskProps. The sector fields use SectorSize, whose values equal byte counts,
	/// so Size4096 is 4096.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class VolumeProps : NativeObject
	{
		public readonly String path;                // Path to file, directory or device
		public readonly SectorSize logicalSector;
		public readonly SectorSize physicalSector;
		public readonly UInt32 sectorAlign;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean ssd;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean thinProvisioned;
	}
	/// <summary>
	/// Written by LicenseLimits for one device plugin name.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class StorageLimits : NativeObject
	{
		public readonly UInt32 current;
		public readonly UInt32 maximum;
		public readonly UInt32 available;
	}
	[StructLayout (LayoutKind.Sequential)]			public class HaActionInfo : NativeObject
	{
		public readonly String name;
		[MarshalAs (UnmanagedType.I1)] public readonly Boolean available;
	}
	/// <summary>
	/// Same conversion and disposal pattern as OfflineShelfList, with HaActionInfo as the element
	/// type.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class HaActionsList : NativeArray
	{
		public HaActionInfo[] GetArray () { return GetArray<HaActionInfo> (); }
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				if (this.ptr == IntPtr.Zero)
					return;
				foreach (var r in GetArray ())
					r.Dispose (disposing);
				GCHandle.FromIntPtr (this.ptr).Free ();
				this.ptr = IntPtr.Zero;
			}
		}
	}
	[StructLayout (LayoutKind.Sequential)]			public class HaSnapshotInfo : NativeObject
	{
		public readonly UInt32 id;
		public readonly String name, description;
		public readonly ulong date;
		public readonly UInt32 flags;
		/// <summary>
		/// location, state and type are enums with explicit numbers. A number with no named member
		/// still converts to the enum type; it just matches no name.
		/// </summary>
		public readonly HaSnapshotLocation location;
		public readonly UInt32 lastError;
		public readonly HaSnapshotState state;
		public readonly HaSnapshotType type;
		public readonly Int32 progress;
	}
	[StructLayout (LayoutKind.Sequential)]			public class EventActionInfo : NativeObject
	{
		public readonly String cookie;
		public readonly UInt32 maskCode;
		public readonly UInt32 maskSeverity;
		public readonly UInt32 eventCode;
		public readonly String type;
	}
	[StructLayout (LayoutKind.Sequential)]			public class HaPartnerAuthParams : NativeObject { public readonly String login, password; }
	// FS
	[StructLayout (LayoutKind.Sequential)]			public class DirItem : NativeObject
	{
		/// <summary>
		/// Date and time arrive as separate strings, not as a parsed value.
		/// </summary>
		public readonly String name, date, time;
	}
	// Security
	[StructLayout (LayoutKind.Sequential)]			public class AclList : NativeArrayStr { }
	/// <summary>
	/// The order id, name, sources, destinations, action fixes the layout; Pack = 8 limits the
	/// alignment of each field.
	/// </summary>
	[StructLayout (LayoutKind.Sequential, Pack = 8)]		public class AclRule : NativeObject
	{
		public readonly String id;
		public readonly String name;
		AclList _sources;
		AclList _destinations;
		public String[] sources { get { return _sources.GetArray (); } }
		public String[] destinations { get { return _destinations.GetArray (); } }
		public readonly AclAction action;
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				_sources.Dispose (disposing);
				_destinations.Dispose (disposing);
			}
		}
	}
	/// <summary>
	/// Extends the AclRule layout with a targets list placed after action.
	/// </summary>
	[StructLayout (LayoutKind.Sequential, Pack = 8)]		public class AclRuleIscsi : AclRule
	{
		AclList _targets;
		public String[] targets { get { return _targets.GetArray (); } }
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				_targets.Dispose (disposing);
			}
		}
	}
	/// <summary>
	/// Every member is a string copied into managed memory on unmarshaling, so there are no lists
	/// to release.
	/// </summary>
	[StructLayout (LayoutKind.Sequential, Pack = 8)]		public class Chap : NativeObject
	{
		public readonly String id;
		public readonly String target;
		public readonly String nameLocal;
		public readonly String secretLocal;
		public readonly String namePeer;
		public readonly String secretPeer;
	}
	[StructLayout (LayoutKind.Sequential)]			public class ItfsList : NativeArrayStr { }
	/// <summary>
	/// host and port come before the embedded interface list, which is converted on first read and
	/// released by Dispose.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class HaNodeItfs : NativeObject
	{
		public readonly String host;
		public readonly UInt16 port;
		ItfsList _interfaces;
		public String[] interfaces { get { return _interfaces.GetArray (); } }
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				_interfaces.Dispose (disposing);
			}
		}
	}
	/// <summary>
	/// Base of every result class: derived types override Dispose(Boolean) to release their
	/// embedded lists, and both Dispose() and the finalizer call it.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class NativeObject : IDisposable
	{
		/// <summary>
		/// Does nothing here, because a result holding only strings and numbers has nothing left to
		/// free after marshaling.
		/// </summary>
		public virtual void Dispose (Boolean disposing) { }
		public void Dispose ()
		{
			Dispose (true);
			// After explicit disposal the finalizer has nothing left to do, so it is suppressed.
			// The overrides shown release the same memory whichever flag they receive.
			GC.SuppressFinalize (this);
		}
		/// <summary>
		/// The finalizer takes the same lock as the overrides. Monitor locks are reentrant, so the
		/// nested lock in Dispose(Boolean) does not block.
		/// </summary>
		~NativeObject ()
		{
			lock (this)
				Dispose (false);
		}
	}
	/// <summary>
	/// Mirrors a native pair of a 32-bit count followed by a pointer. Until the first GetArray, ptr
	/// points to native memory holding qty items; afterwards qty is zero and ptr holds a GCHandle
	/// to the managed array. A non-zero qty therefore means native data, and a zero qty with a
	/// non-zero ptr means a handle.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class NativeArray : NativeObject
	{
		protected UInt32 qty;
		protected IntPtr ptr;
		/// <summary>
		/// The size of T sets the stride, so T must match the native element layout. The first call
		/// fixes the element type of the cached array. A later call with another T returns that
		/// same array cast to T[], which throws InvalidCastException if the types are unrelated.
		/// </summary>
		public T[] GetArray<T> ()
		{
			lock (this) {
				T[] obj;

				if (qty != 0) {
					obj = new T[qty];

					// Example: qty 3 with a 24-byte T reads items at ptr plus 0, 24 and 48.
					int size = Marshal.SizeOf<T> ();
					for (int i = 0; i < qty; i++) {
						IntPtr itemp = IntPtr.Add (ptr, i * size);
						obj [i] = Marshal.PtrToStructure<T> (itemp);
						// DestroyStructure frees what each item referred to, such as its native
						// strings, before the block holding all items is released.
						Marshal.DestroyStructure<T> (itemp);
					}
					// The items block is freed with FreeCoTaskMem, so it must come from the
					// matching allocator on the native side.
					Marshal.FreeCoTaskMem (ptr);
					// The GCHandle keeps the managed array alive and reachable through ptr until
					// Dispose frees it, and clearing qty marks the conversion as done.
					ptr = GCHandle.ToIntPtr (GCHandle.Alloc (obj));
					qty = 0;
				} else if (ptr == IntPtr.Zero) {
					ptr = GCHandle.ToIntPtr (GCHandle.Alloc (new T[] { }));
				}
				GCHandle gch = GCHandle.FromIntPtr (ptr);
				return (T[])gch.Target;
			}
		}

		/// <summary>
		/// Converts the list if it is still native, using NativeObject as the element type,
		/// disposes each item and then frees the handle. Subclasses that know their element type
		/// override this so that the conversion uses the right item size.
		/// </summary>
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				if (this.ptr == IntPtr.Zero)
					return;
				foreach (NativeObject r in GetArray<NativeObject> ())
					r.Dispose (disposing);
				GCHandle.FromIntPtr (ptr).Free ();
				// Zeroing ptr makes a second Dispose return early and makes a later GetArray
				// produce an empty array.
				ptr = IntPtr.Zero;
			}
		}
	}
	/// <summary>
	/// A native list whose items are pointers, one per element, each pointing to a separately
	/// allocated block that the list owns.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class NativeArrayPtr : NativeArray
	{
		/// <summary>
		/// Protected, because callers get typed results through NativeArrayStr and DevicesArray,
		/// which hide this method.
		/// </summary>
		protected IntPtr[] GetArray ()
		{
			lock (this) {
				IntPtr[] obj;

				if (qty != 0) {
					obj = new IntPtr[qty];
					for (int i = 0; i < qty; i++)
						obj [i] = Marshal.ReadIntPtr (ptr, i * IntPtr.Size);
					Marshal.FreeCoTaskMem (ptr);
					ptr = GCHandle.ToIntPtr (GCHandle.Alloc (obj));
					qty = 0;
				} else if (ptr == IntPtr.Zero) {
					ptr = GCHandle.ToIntPtr (GCHandle.Alloc (new IntPtr[] { }));
				}
				GCHandle gch = GCHandle.FromIntPtr (ptr);
				return (IntPtr[])gch.Target;
			}
		}
		/// <summary>
		/// Frees every pointed-to block and then the handle. It runs only where no subclass
		/// override replaces it.
		/// </summary>
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				if (ptr == IntPtr.Zero)
					return;
				IntPtr[] obj = GetArray ();
				for (int i = 0; i < obj.Length; i++)
					Marshal.FreeCoTaskMem (obj [i]);
				GCHandle.FromIntPtr (ptr).Free ();
				ptr = IntPtr.Zero;
			}
		}
	}
	/// <summary>
	/// Each pointer refers to a null-terminated ANSI string.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class NativeArrayStr : NativeArrayPtr
	{
		public String[] GetArray ()
		{
			lock (this) {
				if (qty != 0) {
					// base.GetArray has already freed the pointer array, cleared qty and put a
					// handle to an IntPtr[] in ptr. That handle is freed below once the strings
					// are copied, and a handle to the String array takes its place.
					IntPtr[] bls = base.GetArray ();
					String[] strs = new String[bls.Length];
					for (int i = 0; i < strs.Length; i++) {
						// Each native string is copied into managed memory and then freed, so all
						// native strings are gone after the first read.
						strs [i] = Marshal.PtrToStringAnsi (bls [i]);
						Marshal.FreeCoTaskMem (bls [i]);
					}
					GCHandle.FromIntPtr (ptr).Free ();
					ptr = GCHandle.ToIntPtr (GCHandle.Alloc (strs));
					qty = 0;
				} else if (ptr == IntPtr.Zero) {
					ptr = GCHandle.ToIntPtr (GCHandle.Alloc (new String[] { }));
				}
				return (String[])GCHandle.FromIntPtr (ptr).Target;
			}
		}
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				if (ptr == IntPtr.Zero)
					return;
				// If the list was never read, converting it now is what frees the native strings;
				// otherwise only the handle remains to free.
				if (qty != 0)
					GetArray ();
				GCHandle.FromIntPtr (ptr).Free ();
				ptr = IntPtr.Zero;
			}
		}
	}
	/// <summary>
	/// A list of pointers to device structures of different kinds, where UnmarshalDevice chooses
	/// each item's class.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class DevicesArray : NativeArrayPtr
	{
		public Device[] GetArray ()
		{
			lock (this) {
				if (qty != 0) {
					// base.GetArray also resets qty to zero, which this method relies on to mark
					// the conversion as done.
					IntPtr[] bls = base.GetArray ();
					Device[] toRet = new Device[bls.Length];
					for (int i = 0; i < toRet.Length; i++) {
						// UnmarshalDevice frees each device's fields, and the next line frees the
						// block itself. An unknown device type makes UnmarshalDevice throw out of
						// this loop.
						toRet [i] = UnmarshalDevice (bls [i]);
						Marshal.FreeCoTaskMem (bls [i]);
					}
					GCHandle.FromIntPtr (ptr).Free ();
					ptr = GCHandle.ToIntPtr (GCHandle.Alloc (toRet));
				} else if (ptr == IntPtr.Zero) {
					ptr = GCHandle.ToIntPtr (GCHandle.Alloc (new Device[] { }));
				}
				GCHandle gch = GCHandle.FromIntPtr (ptr);
				return (Device[])gch.Target;
			}
		}
		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				if (ptr == IntPtr.Zero)
					return;
				// Each device's own Dispose runs, so embedded lists such as a VtlDevice's tape
				// lists are released as well.
				foreach (Device r in GetArray ())
					r.Dispose (disposing);
				GCHandle.FromIntPtr (ptr).Free ();
				ptr = IntPtr.Zero;
			}
		}
	}
	/// <summary>
	/// Written by ReadLicenseFile. flags and plugins are lists of string and int pairs that become
	/// dictionaries on each access.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]			public class LicenseFileInfo : NativeObject
	{
		/// <summary>
		/// Bit flags: a value of 3 means both Unlimited and CfgReview.
		/// </summary>
		[Flags]
		public enum PluginFlags
		{
			Unlimited = 0x1,
			CfgReview = 0x2
		}

		public readonly Int32 id;
		public readonly string name;
		public readonly Int32 majorVersion;
		public readonly Int32 minorVersion;
		public readonly string organization;
		public readonly string email;
		public readonly Int32 maxStorageGb;
		public readonly Int32 processors;
		public readonly Int32 expirationDate;
		public readonly Int32 asmExpDate;
		public readonly Int32 psExpDate;
		public readonly Int32 systemId;
		public readonly string product;
		public readonly string issuer;
		public readonly string scenario;
		private readonly NativeArray _flags;
		private readonly NativeArray _plugins;

		/// <summary>
		/// Element type of both lists: a native string pointer followed by a 32-bit value.
		/// </summary>
		[StructLayout (LayoutKind.Sequential)]
		private class Pair : NativeObject
		{
			public string key;
			public int value;
		}

		/// <summary>
		/// Builds a new dictionary from the cached pair array on every read. Dictionary.Add throws
		/// ArgumentException if two pairs share a key.
		/// </summary>
		public Dictionary<string, Int32> flags
		{
			get {
				Dictionary<string, Int32> wrappperFlags = new Dictionary<string, Int32>();
				foreach (Pair kvp in this._flags.GetArray<Pair>()) {
					wrappperFlags.Add(kvp.key, kvp.value);
				}
				return wrappperFlags;
			}
		}

		public Dictionary<string, PluginFlags> plugins
		{
			get {
				Dictionary<string, PluginFlags> wrappperPlugins = new Dictionary<string, PluginFlags>();
				foreach (Pair kvp in this._plugins.GetArray<Pair>()) {
					// The int is cast to PluginFlags without a check, so bits outside the two
					// named flags are kept as they are.
					wrappperPlugins.Add(kvp.key, (PluginFlags)kvp.value);
				}
				return wrappperPlugins;
			}
		}

		public override void Dispose (Boolean disposing)
		{
			lock (this) {
				// The arrays returned here are not used; the calls are made so that each list is
				// converted as Pair. That way the base Dispose finds an already converted Pair
				// array instead of stepping through native items with NativeObject's size.
				Pair[] flagsArray = this._flags.GetArray<Pair>();
				_flags.Dispose (disposing);
				Pair[] pluginsArray = this._plugins.GetArray<Pair>();
				_plugins.Dispose (disposing);
			}
		}
	}
	// Enums
	public enum AclAction : long               { Allow, Deny}
	/// <summary>
	/// Every enum declared as long is marshaled as an 8-byte value in parameters and structure
	/// fields alike, so its underlying type must stay long for the layouts above to hold.
	/// </summary>
	public enum AclScope : long                { Mgmt, Iscsi}
	public enum AuthType : long                { None, Chap, MutualChap}
	public enum CacheMode : long               { None, WriteBack, WriteThrough}
	public enum DeviceBusType : long           { Unknown, SCSI, ATAPI, ATA, IEEE1394, SSA, FIBER, USB, RAID, iSCSI, SAS, SATA, SD, MMC, Virtual, BackedVirtual, Spaces, NVMe}
	public enum DeviceState : long             { Active, NonActive, NotLicensed, Disabled, Closing}
	/// <summary>
	/// UnmarshalDevice compares against these numbers, ImageFile 0 through SPTIUnknown 11, so
	/// inserting a member would shift every later value.
	/// </summary>
	public enum DeviceType : long              { ImageFile, LSFS, RAM, LWC, HA, VTL, DiskBridge, Control, VirtualDVD, SPTIDisk, SPTIDvd, SPTIUnknown}
	public enum HaAluaAccState : long  { Optimized = 0x0, NonOptimized = 0x1, Standby = 0x2, Unavailable = 0x3, LBD = 0x4, Offline = 0xE, Transition = 0xF, Unknown = 0xFF}
	public enum HaChannelType : long           { Sync, Heartbeat}
	public enum HaFailoverType : long          { Heartbeat, NodeMajority}
	public enum HaMnModeStatus : long          { Off, On, InProgressOn, InProgressOff}
	/// <summary>
	/// Each value is a single bit, so a combined value such as 0x3 can be tested for Sync and Async
	/// with a bitwise AND, even though the enum has no Flags attribute.
	/// </summary>
	public enum HaNodeType : long              { Unknown = 0x0, Sync = 0x1, Async = 0x2, Heartbeat = 0x4, Witness = 0x8, SIS = 0x10}
	public enum HaReplStatus : long            { Sending = 0x1, Waiting = 0x2, Error = 0x3, Stopped = 0x4, Unknown = -1}
	public enum HaSnapshotLocation : long      { Local = 0x0, Remote = 0x1}
	public enum HaSnapshotState : long         { Complete = 0x0, Creating = 0x1, Failed = 0x2, Deleting = 0x3, Unknown = -1}
	public enum HaSnapshotType : long          { User = 0x0, VSS = 0x4, System = 0x8, Scheduler = 0x10}
	public enum HaSyncStatus : long            { Unknown = 0, Synchronized, InProgress, NotSynchronized}
	public enum HaSyncType : long              { Unknown = 0, Full, Fast, Clear, Stop, Snapshot, FullSnapshot, FullHash}
	public enum ImgState : long                { NotInit, Ready, Creating, Initializing, Mounting, InitFailed}
	/// <summary>
	/// Members after VsaFreeStandalone, which is 26, carry explicit numbers with gaps; 27, for
	/// example, has no name. NvmfInitiatorFree follows 1001 and is therefore 1002.
	/// </summary>
	public enum LicenseType : long        { Free, Server, VTL, EntLim, EntUnlim, EntHaLim, EntHaUnlim, Custom, Unlim, NativeSanFree, HaNativeSan, HaForHyperVFree, HaForHyperV, HaForEsxiFree, HaForEsxi, HaPlusAsyncReplica, HaForHyperVVMFree, Ha2Free, CoreFree, CoreTrial, VtlFree, VsaForEsx, HaVirtualSanFree, VtlWasabi, VtlB2, TapeRedirector, VsaFreeStandalone, VsaSanNas = 28, VirtualSan_KvmFree = 29, VirtualSan_VsphereCommercial = 31, VirtualSan_Free = 32, VirtualSan_HypervCommercial = 35, Virtual_BackupAppliance = 40, BackupAppliance = 41, CylenoRepoFree = 42, Virtual_BackupApplianceFree = 43, Nvmf_Beta = 44, VirtualSan_TrueNasKvmFree = 45, VirtualSan_SynologyKvmFree = 46, VirtualSan_QnapKvmFree = 47, NvmfInitiator = 1001, NvmfInitiatorFree}
	/// <summary>
	/// Declared as int, unlike the other enums, so SetLogger and LoggerProc pass it as a 4-byte
	/// value.
	/// </summary>
	public enum LogLevel : int                 { Disabled  = 0, Error, Warning, Info, Debug}
	public enum LsfsDeviceMode : long          { Unknown = 0x0, Normal = 0x1, Readonly = 0x2, NoDedupl = 0x3, IncBackup = 0x4, Cow = 0x5, CowDiscard = 0x6, Management = 0x7, Maintenance = 0x8}
	public enum LsfsHashType : long            { SHA1, SHA256}
	public enum LsfsMountStatus : long         { Incomplete, Complete, Creating, Mounting}
	public enum LsfsReplState : long           { Starting = 0x0, Running = 0x1, Stopped = 0x2, Stopping = 0x3, Suspended = 0x4}
	/// <summary>
	/// Location bits sit in the low byte, job bits in the second byte, error bits in the third and
	/// further flags above, each group with its own mask. READY_MASK 0xFFFF01 covers the
	/// LOCATION_LOCAL bit together with the job and error groups.
	/// </summary>
	public enum OfflineShelfState : long       { LOCATION_NOWHERE = 0x0, LOCATION_LOCAL = 0x1, LOCATION_REMOTE = 0x2, LOCATION_UPLOADED = 0x4, UPLOADING = 0x100, DOWNLOADING = 0x200, BARCODE_MISMATCH = 0x10000, BAD_FORMAT = 0x20000, MISSED_FILES = 0x40000, EMPTY = 0x1000000, READONLY = 0x2000000, READONLY_PROTECTED = 0x4000000, LOCATION_MASK = 0xFF, RESCHEDULE_EVENTSENT = 0x10000000, RESCHEDULE_MASK = 0xF0000000, JOB_MASK = 0xFF00, ERROR_MASK = 0xFF0000, READY_MASK = 0xFFFF01}
	public enum SectorSize : long              { None = 0, Size512 = 512, Size4096 = 4096}
	public enum SlotType : long                { All, Transport, Storage, ImportExport, Drive}
	/// <summary>
	/// LTO1 is 1 and the later members count up from it, so LTO8 is 8.
	/// </summary>
	public enum TapeType : long                { Unknown = 0, LTO1 = 1, LTO2, LTO3, LTO4, LTO5, LTO6, LTO7, LTO8}
	public enum TargetType : long              { Standard, Vvols}
	public enum TypeSyncJournal : long         { None, Ram, File}
	public enum TypeSyncStrategy : long        { None, Failure, Continous}
	public enum XCopyMode : long               { None = 0x0, VAAI = 0x1, ODX = 0x2, ODXandVAAI = 0x3, Global = 0x4}
	// Delegates
	public delegate Int32 ProgressProc (UInt32 progress, String description);
	/// <summary>
	/// Called from native code with the level as a 4-byte int; its string arguments are copied into
	/// managed strings for the call.
	/// </summary>
	public delegate void LoggerProc (long time_ms, string source, LogLevel level, String message);
	// Structures
	public struct ChannelsHaPartner { public String iqn, channels; }
	/// <summary>
	/// Native form of ChannelsHaPartner: two pointers to ANSI strings, allocated by Marshal_ and
	/// freed by MarshalFree_.
	/// </summary>
	public struct ChannelsHaPartner_ { public IntPtr iqn, channels; }
	/// <summary>
	/// Holds the total and free values that GetDiskSize writes as two separate out parameters.
	/// </summary>
	public struct DiskSize
	{
		public ulong total, free;
	}
	/// <summary>
	/// Managed input describing a new HA partner; it is converted with Marshal_ before being passed
	/// to CreateHaDevice or AddHaPartner.
	/// </summary>
	public struct HaPartnerParams
	{
		public String addr, user, password, name, storage, location, target;
		public HaNodeType type;
		public ChannelsHaPartner[] channels;
		public String pathDirSyncJournal;
	}
	/// <summary>
	/// Same fields as HaPartnerParams, except that channels becomes a pointer to qnt
	/// ChannelsHaPartner_ records. Struct members are laid out sequentially by default, so qnt
	/// following channels is the order the native side receives.
	/// </summary>
	public struct HaPartnerParams_
	{
		public String addr, user, password, name, storage, location, target;
		public HaNodeType type;
		public IntPtr channels;
		public UInt32 qnt;
		public String pathDirSyncJournal;
	}
	/// <summary>
	/// Passed by value to CreateHaDevice and AddHaPartner, and pathDir is marshaled as an ANSI
	/// string for the call.
	/// </summary>
	public struct HaSettingsSyncJournal
	{
		public TypeSyncJournal typeJournal;
		public TypeSyncStrategy typeStrategy;
		public String pathDir;
	}
}
}
