using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
	public class Item : GameObject
	{
		public string Path;
		public List<Texture> ItemPile = new List<Texture>();

		public ItemType Type = ItemType.Item;

		public int NpcOffsetX = 0;
		public int NpcOffsetY = 0;

		public int Count = 1;
		public int? MaxCount = null;

		public int AttackArea;
		public int AttackDamage;
		public string AttackRange;

		public Sprite DisplaySprite;

		/// <summary>
		/// The pile count is capped by the number of pile textures, because each count needs its
		/// own texture in UpdateDisplaySprite.
		/// </summary>
		public int MaxCountCalculated => !MaxCount.HasValue ? ItemPile.Count : Math.Min(MaxCount.Value, ItemPile.Count);

		public void UpdateDisplaySprite()
		{
			if (DisplaySprite == null)
				return;
			if (Count == 0)
			{
				DisplaySprite.Texture = null;
				return;
			}

			// The texture index is Count-1, so Count must stay between 1 and ItemPile.Count here.
			DisplaySprite.Texture = ItemPile[Count - 1];
		}

		public bool IsFull()
		{
			return Count >= MaxCountCalculated;
		}

		public int AmountToFull()
		{
			return MaxCountCalculated - Count;
		}

		public override string ToString()
		{
			return $"{Path}, MaxCount:{MaxCount}";
		}

		public Item Clone()
		{
			return new Item
			{
				Name = Name,
				Path = Path,
				Scale = Scale,
				BaseTexture = BaseTexture,
				ItemPile = ItemPile,
				NpcOffsetX = NpcOffsetX,
				NpcOffsetY = NpcOffsetY,
				OffsetX = OffsetX,
				OffsetY = OffsetY,
				MaxCount = MaxCount,
				AttackArea = AttackArea,
				AttackDamage = AttackDamage,
				AttackRange = AttackRange,
				Nation = Nation,
				Type = Type
			};
		}
	}


	/**
	 * Die Tiles im RemoveList merken sich welches Material abgeschickt wird und verhindert, dass der Platz doppelt gebucht wird.
	 * Es kann aber gut sein, dass weiteres Material benötigt wird. Dafür gibt es einen zusätzlichen Zähler,
	 * der bestimmt wie viel noch verfügbar ist.
	 */
	public class ItemStackLock : IEquatable<ItemStackLock>
	{
		internal List<RemoveLockToken> TokenList = new List<RemoveLockToken>(2);

		public readonly int X;
		public readonly int Y;
		public readonly bool AddToStack;


		private int _lockCount = 0;

		public int LockCount
		{
			get => _lockCount;
		}


		public ItemStackLock(int inX, int inY, bool inAddToStack)
		{
			X = inX;
			Y = inY;
			AddToStack = inAddToStack;
		}

		public ItemStackLock(int inX, int inY, ItemLockEnum inLockType)
			: this(inX, inY, inLockType == ItemLockEnum.AddItemToPile)
		{
		}

		/// <summary>
		/// A pending add counts upward and a pending removal counts downward, so the sign shows the
		/// direction of the lock.
		/// </summary>
		public void AddLock()
		{
			_lockCount += AddToStack ? 1 : -1;
		}

		/// <returns>true when the lock count is zero</returns>
		public bool RemoveLock()
		{
			if (_lockCount == 0)
				return true;
			// The step is the reverse of AddLock, moving the count back toward zero.
			_lockCount += AddToStack ? -1 : 1;
			return _lockCount == 0;
		}

		public bool CanAddLock(Item inItem)
		{
			if (AddToStack)
				return inItem == null ? _lockCount < 1 : inItem.AmountToFull() > _lockCount;
			// For a removal, the pile must hold more items than are already reserved for taking;
			// removal locks count downward, so the reservations are -_lockCount.
			return inItem != null && inItem.Count > -_lockCount;
		}


		public bool Equals(ItemStackLock inOther)
		{
			return X == inOther.X && Y == inOther.Y && AddToStack == inOther.AddToStack;
		}

		public override string ToString()
		{
			return
				$"{(AddToStack ? "Hinzufügen" : "Entfernen")}: {_lockCount}. TokenInfo: {string.Join(", ", TokenList.Select(inItem => inItem.Message))}";
		}
	}

	public class RemoveLockToken
	{
		private ItemStackLock _lock;
		private Func<ItemStackLock, bool> _removeFromListAction;

		private bool _lockRemoved = false;

		public bool LockRemoved => _lockRemoved;

		public string Message { get; set; }


		public RemoveLockToken(ItemStackLock inLock, Func<ItemStackLock, bool> inRemoveFromListAction)
		{
			_lock = inLock;
			_removeFromListAction = inRemoveFromListAction;
			inLock.TokenList.Add(this);
		}

		public void RemoveLock()
		{
			// A second call does nothing, so a token releases its lock only once.
			if (_lockRemoved)
				return;
			_lock.TokenList.Remove(this);
			if (_lock.RemoveLock())
				_removeFromListAction(_lock);
			_lockRemoved = true;
		}
	}
}
