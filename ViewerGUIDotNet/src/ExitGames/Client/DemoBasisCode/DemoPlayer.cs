/*
 * Extends the Photon Player with this application's avatar state: head position and direction,
 * poses for two controllers, a ray length, a version number and two mode flags. Each Send method
 * packs some of these fields into a Hashtable keyed by DemoEventKey byte values and raises it to
 * the other players under a DemoEventCode. On receipt, the matching Set method reads the same keys
 * back into the fields. Player info and mini-model mode are sent reliably. Move, rotate and
 * controller updates are sent unreliable and unsequenced, so they can be lost or arrive out of
 * order. The SetBimx and GetBimx accessors only change or read the local fields, and nothing goes
 * out until a Send method is called.
 */
using Photon.Realtime;
using System.Collections;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.DemoBasisCode
{
	public class DemoPlayer : Player
	{
		/// <summary>
		/// Head position, sent by SendEvMove and overwritten by SetPosition.
		/// </summary>
		public float posX;
		public float posY;
		public float posZ;
		/// <summary>
		/// Head direction, sent by SendEvRotate and overwritten by SetDirection.
		/// </summary>
		public float dirX;
		public float dirY;
		public float dirZ;
		/// <summary>
		/// The left and right controller positions and directions, plus rightRayLength, all travel
		/// together in one PlayerControllers event.
		/// </summary>
		public float leftPosX;
		public float leftPosY;
		public float leftPosZ;
		public float rightPosX;
		public float rightPosY;
		public float rightPosZ;
		public float leftDirX;
		public float leftDirY;
		public float leftDirZ;
		public float rightDirX;
		public float rightDirY;
		public float rightDirZ;
		public float rightRayLength;
		public int _bimxVersion;
		public bool _isInVRMode;
		public bool _isInMiniModelMode;
		public static bool isSendReliable = false;

		/// <summary>
		/// Actor numbers below 1 get the origin as position and (0, 1, 0) as direction. For
		/// example, actorNr 0 yields pos (0,0,0) and dir (0,1,0), while larger numbers keep the
		/// fields' default zeros.
		/// </summary>
		public  DemoPlayer ( string nickName, int actorNr, bool isLocal, Hashtable actorProperties ) :  base ( nickName, actorNr, isLocal )
		{
			InternalCacheProperties ( actorProperties );
			if ( actorNr < 1 )
			{
				posX = 0.0f;
				posY = 0.0f;
				posZ = 0.0f;
				dirX = 0.0f;
				dirY = 1.0f;
				dirZ = 0.0f;
			}
		}

		/// <summary>
		/// These values are the event codes on the wire, numbered from 0 in declaration order, so
		/// PlayerEditMarkup2 is 28. Inserting or reordering entries shifts every later code and
		/// breaks exchange with peers that run a different build. CountMe is pinned to 29, one past
		/// the last entry, and PlayerStatus shares that value.
		/// </summary>
		public enum DemoEventCode : byte
		{
			PlayerInfo,
			PlayerMove,
			PlayerRotate,
			PlayerControllers,
			PlayerChangeMiniModelMode,
			PlayerSetSectionPlane,
			PlayerResetSectionPlane,
			PlayerSetSectionPlaneRealtime,
			PlayerCalledGather,
			PlayerCreateDimension,
			PlayerDeleteDimension,
			PlayerCreateMarkup,
			PlayerDeleteMarkup,
			PlayerMoveMiniModel,
			PlayerShowSubmodel,
			PlayerHideSubmodel,
			PlayerChangeMiniModel,
			PlayerTmpHideObjects,
			PlayerUndoTmpHide,
			PlayerMoveObject,
			PlayerAddPrefab,
			PlayerMovePrefab,
			PlayerDeletePrefab,
			PlayerTmpHidePrefab,
			PlayerAddPrefab2,
			PlayerCreateMarkup2,
			PlayerAddSegmentsToMarkup2,
			PlayerDeleteMarkup2,
			PlayerEditMarkup2,
			CountMe = 29,
			PlayerStatus = CountMe
		}

		/// <summary>
		/// These values are the Hashtable keys on the wire, numbered 0 through 29 in order, so
		/// reordering them breaks compatibility just like the event codes. Every use casts to byte,
		/// because a boxed enum key would not match a boxed byte key in a Hashtable lookup.
		/// </summary>
		public enum DemoEventKey : byte
		{
			PlayerPositionX,
			PlayerPositionY,
			PlayerPositionZ,
			PlayerDirectionX,
			PlayerDirectionY,
			PlayerDirectionZ,
			LeftPositionX,
			LeftPositionY,
			LeftPositionZ,
			RightPositionX,
			RightPositionY,
			RightPositionZ,
			LeftDirectionX,
			LeftDirectionY,
			LeftDirectionZ,
			RightDirectionX,
			RightDirectionY,
			RightDirectionZ,
			RightRayLenght,
			PlayerName,
			PlayerVRMode,
			PlayerMiniModelMode,
			PlayerDefaultKey1,
			PlayerDefaultKey2,
			PlayerBimxVersion,
			PlayerDefaultKey3,
			PlayerDefaultKey4,
			PlayerDefaultKey5,
			PlayerDefaultKey6,
			PlayerDefaultKey7
		}

		/// <summary>
		/// With a null peer the method returns and nothing is sent. Receivers is Others, so the
		/// sender does not get its own event back.
		/// </summary>
		internal void SendPlayerInfo(LoadBalancingPeer peer)
		{
			if ( peer == null )
			{
				return;
			}
			Hashtable n = new Hashtable ();
			n.Add ( ( byte ) DemoEventKey.PlayerName, NickName );
			n.Add ( ( byte ) DemoEventKey.PlayerBimxVersion, _bimxVersion );
			n.Add ( ( byte ) DemoEventKey.PlayerVRMode, _isInVRMode );
			n.Add ( ( byte ) DemoEventKey.PlayerMiniModelMode, _isInMiniModelMode );
			peer.OpRaiseEvent ( ( byte ) DemoEventCode.PlayerInfo, n, new RaiseEventOptions () { Receivers = ReceiverGroup.Others }, SendOptions.SendReliable );
		}

		/// <summary>
		/// Each unboxing cast needs the exact type that was sent (string, int, bool, bool). A
		/// missing key yields null, so the cast throws.
		/// </summary>
		internal void SetInfo(Hashtable customEventContent)
		{
			this.NickName = ( string ) customEventContent [ ( byte ) DemoEventKey.PlayerName ];
			this._bimxVersion = ( int ) customEventContent [ ( byte ) DemoEventKey.PlayerBimxVersion ];
			this._isInVRMode = ( bool ) customEventContent [ ( byte ) DemoEventKey.PlayerVRMode ];
			this._isInMiniModelMode = ( bool ) customEventContent [ ( byte ) DemoEventKey.PlayerMiniModelMode ];
		}

		/// <summary>
		/// Carries only the mini-model flag, reliably, so the other players apply every change.
		/// </summary>
		internal void SendMiniModelMode(LoadBalancingPeer peer)
		{
			if ( peer == null )
			{
				return;
			}
			Hashtable n = new Hashtable ();
			n.Add ( ( byte ) DemoEventKey.PlayerMiniModelMode, _isInMiniModelMode );
			peer.OpRaiseEvent ( ( byte ) DemoEventCode.PlayerChangeMiniModelMode, n, new RaiseEventOptions () { Receivers = ReceiverGroup.Others }, SendOptions.SendReliable );
		}

		internal void SetMiniModelMode(Hashtable customEventContent)
		{
			this._isInMiniModelMode = ( bool ) customEventContent [ ( byte ) DemoEventKey.PlayerMiniModelMode ];
		}

		/// <summary>
		/// An unreliable, unsequenced send can be dropped or overtaken. The receiver keeps
		/// whichever update arrived last, so a stale position may briefly win.
		/// </summary>
		internal void SendEvMove(LoadBalancingPeer peer)
		{
			if ( peer == null )
			{
				return;
			}
			Hashtable n = new Hashtable ();
			n.Add ( ( byte ) DemoEventKey.PlayerPositionX, this.posX );
			n.Add ( ( byte ) DemoEventKey.PlayerPositionY, this.posY );
			n.Add ( ( byte ) DemoEventKey.PlayerPositionZ, this.posZ );

			peer.OpRaiseEvent ( ( byte ) DemoEventCode.PlayerMove, n, new RaiseEventOptions () { Receivers = ReceiverGroup.Others }, new SendOptions () { DeliveryMode = DeliveryMode.UnreliableUnsequenced } );
		}

		internal void SendEvRotate(LoadBalancingPeer peer)
		{
			if ( peer == null )
			{
				return;
			}
			Hashtable n = new Hashtable ();
			n.Add ( ( byte ) DemoEventKey.PlayerDirectionX, this.dirX );
			n.Add ( ( byte ) DemoEventKey.PlayerDirectionY, this.dirY );
			n.Add ( ( byte ) DemoEventKey.PlayerDirectionZ, this.dirZ );

			peer.OpRaiseEvent ( ( byte ) DemoEventCode.PlayerRotate, n, new RaiseEventOptions () { Receivers = ReceiverGroup.Others }, new SendOptions () { DeliveryMode = DeliveryMode.UnreliableUnsequenced } );
		}

		/// <summary>
		/// Sends all 13 controller values in one event, so both hands and the ray length always
		/// update together.
		/// </summary>
		internal void SendEvControllers(LoadBalancingPeer peer)
		{
			if ( peer == null )
			{
				return;
			}
			Hashtable n = new Hashtable ();
			n.Add ( ( byte ) DemoEventKey.LeftPositionX, this.leftPosX );
			n.Add ( ( byte ) DemoEventKey.LeftPositionY, this.leftPosY );
			n.Add ( ( byte ) DemoEventKey.LeftPositionZ, this.leftPosZ );
			n.Add ( ( byte ) DemoEventKey.RightPositionX, this.rightPosX );
			n.Add ( ( byte ) DemoEventKey.RightPositionY, this.rightPosY );
			n.Add ( ( byte ) DemoEventKey.RightPositionZ, this.rightPosZ );
			n.Add ( ( byte ) DemoEventKey.LeftDirectionX, this.leftDirX );
			n.Add ( ( byte ) DemoEventKey.LeftDirectionY, this.leftDirY );
			n.Add ( ( byte ) DemoEventKey.LeftDirectionZ, this.leftDirZ );
			n.Add ( ( byte ) DemoEventKey.RightDirectionX, this.rightDirX );
			n.Add ( ( byte ) DemoEventKey.RightDirectionY, this.rightDirY );
			n.Add ( ( byte ) DemoEventKey.RightDirectionZ, this.rightDirZ );
			n.Add ( ( byte ) DemoEventKey.RightRayLenght, this.rightRayLength );

			peer.OpRaiseEvent ( ( byte ) DemoEventCode.PlayerControllers, n, new RaiseEventOptions () { Receivers = ReceiverGroup.Others }, new SendOptions () { DeliveryMode = DeliveryMode.UnreliableUnsequenced } );
		}

		/// <summary>
		/// All three keys must be present as floats, or the cast throws.
		/// </summary>
		internal void SetPosition(Hashtable evData)
		{
			this.posX = ( float ) evData [ ( byte ) DemoEventKey.PlayerPositionX ];
			this.posY = ( float ) evData [ ( byte ) DemoEventKey.PlayerPositionY ];
			this.posZ = ( float ) evData [ ( byte ) DemoEventKey.PlayerPositionZ ];
		}

		internal void SetDirection(Hashtable evData)
		{
			this.dirX = ( float ) evData [ ( byte ) DemoEventKey.PlayerDirectionX ];
			this.dirY = ( float ) evData [ ( byte ) DemoEventKey.PlayerDirectionY ];
			this.dirZ = ( float ) evData [ ( byte ) DemoEventKey.PlayerDirectionZ ];
		}

		/// <summary>
		/// Reads back exactly the 13 keys that SendEvControllers writes.
		/// </summary>
		internal void SetControllers(Hashtable evData)
		{
			this.leftPosX = ( float ) evData [ ( byte ) DemoEventKey.LeftPositionX ];
			this.leftPosY = ( float ) evData [ ( byte ) DemoEventKey.LeftPositionY ];
			this.leftPosZ = ( float ) evData [ ( byte ) DemoEventKey.LeftPositionZ ];
			this.rightPosX = ( float ) evData [ ( byte ) DemoEventKey.RightPositionX ];
			this.rightPosY = ( float ) evData [ ( byte ) DemoEventKey.RightPositionY ];
			this.rightPosZ = ( float ) evData [ ( byte ) DemoEventKey.RightPositionZ ];
			this.leftDirX = ( float ) evData [ ( byte ) DemoEventKey.LeftDirectionX ];
			this.leftDirY = ( float ) evData [ ( byte ) DemoEventKey.LeftDirectionY ];
			this.leftDirZ = ( float ) evData [ ( byte ) DemoEventKey.LeftDirectionZ ];
			this.rightDirX = ( float ) evData [ ( byte ) DemoEventKey.RightDirectionX ];
			this.rightDirY = ( float ) evData [ ( byte ) DemoEventKey.RightDirectionY ];
			this.rightDirZ = ( float ) evData [ ( byte ) DemoEventKey.RightDirectionZ ];
			this.rightRayLength = ( float ) evData [ ( byte ) DemoEventKey.RightRayLenght ];
		}

		/// <summary>
		/// Only stores the values locally. SendEvControllers must be called to share them.
		/// </summary>
		public void SetBimxLeftRightPos(float Lx, float Ly, float Lz, float Rx, float Ry, float Rz)
		{
			this.leftPosX = Lx;
			this.leftPosY = Ly;
			this.leftPosZ = Lz;
			this.rightPosX = Rx;
			this.rightPosY = Ry;
			this.rightPosZ = Rz;
		}

		public void SetBimxLeftRightDir(float Lx, float Ly, float Lz, float Rx, float Ry, float Rz)
		{
			this.leftDirX = Lx;
			this.leftDirY = Ly;
			this.leftDirZ = Lz;
			this.rightDirX = Rx;
			this.rightDirY = Ry;
			this.rightDirZ = Rz;
		}

		public void SetBimxRightRayLength(float length)
		{
			this.rightRayLength = length;
		}

		public void SetBimxPosition(float x, float y, float z)
		{
			this.posX = x;
			this.posY = y;
			this.posZ = z;
		}

		public void SetBimxDirection(float x, float y, float z)
		{
			this.dirX = x;
			this.dirY = y;
			this.dirZ = z;
		}

		public float GetBimxPositionX()
		{
			return this.posX;
		}

		public float GetBimxPositionY()
		{
			return this.posY;
		}

		public float GetBimxPositionZ()
		{
			return this.posZ;
		}

		public float GetBimxDirectionX()
		{
			return this.dirX;
		}

		public float GetBimxDirectionY()
		{
			return this.dirY;
		}

		public float GetBimxDirectionZ()
		{
			return this.dirZ;
		}

		public void SetBimxMiniModelMode(bool inMiniModelMode)
		{
			 this._isInMiniModelMode = inMiniModelMode;
		}

		/// <summary>
		/// Produces the actor number, the quoted nickname, the version, posX:posY (posZ is left
		/// out) and the custom properties. For example: 2'Ann':3 1.5:2 PlayerProps: {…}. The floats
		/// are formatted with the current culture.
		/// </summary>
		public override string ToString ()
		{
			return this.ActorNumber + "'" + this.NickName + "':" + this._bimxVersion.ToString () + " " + this.posX + ":" + this.posY + " PlayerProps: " + SupportClass.DictionaryToString ( this.CustomProperties );
		}

	}

}
