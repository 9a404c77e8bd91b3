/*
 * Runs a list of scripted events during play. EventProcessIterator turns each run of consecutive
 * talks or messages into one window. It also shows or hides pictures, opens shops, and changes the
 * inventory or the hero's stats through ChangeItem and ChangeStatus. Window, picture and shop
 * steps are yielded, so the next event waits for them to finish; item and status steps apply at
 * once.
 */
using GALTETOR.DataModels;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GALTETOR.Play
{
	public partial class EventManager
	{
		/// <summary>
		/// Plays the events in order until they run out or the skip button cancels; a null list plays
		/// nothing. Talks or messages that follow one another are pages of one window.
		/// </summary>
		private IEnumerator EventProcessIterator(List<EventModel> e)
		{
			if (e == null)
			{
				yield break;
			}
			// The cancel token is checked before each event, so a skip stops the list between
			// events rather than in the middle of one.
			for (int i = 0; i < e.Count && !_cancelToken.IfThrowCancelRequest(); i++)
			{
				var command = e[i].Command;
				switch (command.Name)
				{
				case CommandName.Talk:
					var talks = new List<Talks>();
					for (; i < e.Count && e[i].Command.Name == CommandName.Talk; i++)
					{
						var t = e[i].Command.Talk;
						talks.Add(new Talks { FaceId = t.FaceId, Talk = t.Text, FaceSide = t.FaceSide });
					}
					// The inner loop leaves i on the first event of another kind, and stepping
					// back lets the outer i++ land on it. Example: for Talk, Talk, Message at
					// positions 0 to 2, the inner loop ends at 2, i becomes 1, and the Message
					// runs next.
					i--;
					yield return TalkWindow.ShowTalk(talks.ToArray(), gameObject, _talkPrefab, _cancelToken);
					break;
				case CommandName.Message:
					var messages = new List<Message>();
					for (; i < e.Count && e[i].Command.Name == CommandName.Message; i++)
					{
						messages.Add(new Message { Text = e[i].Command.Message.Text });
					}
					i--;
					yield return MessageWindow.ShowMessage(messages.ToArray(), gameObject, _messagePrefab, _cancelToken);
					break;
				case CommandName.Picture:
					if (command.Picture.Operation == PictureOperation.Show)
					{
						_texture.SetTexture(command.Picture.ImageBase64 ?? string.Empty);
						yield return StartCoroutine(ShowPicture(true));
					}
					else
					{
						yield return StartCoroutine(ShowPicture(false));
					}
					break;
				case CommandName.Item:
					ChangeItem(command.Item);
					break;
				case CommandName.Status:
					ChangeStatus(command.Status);
					break;
				case CommandName.Shop:
					var shop = this.Create<Shop>(_shopPrefab);
					// Available is forced on, and the command's own lineup list is passed by
					// reference here.
					shop.SetShop(new ShopSettings { Available = true, Message = command.Shop.Message, LineUpItemIds = command.Shop.LineUpItemIds, FaceId = command.Shop.FaceId });
					yield return shop.ShopProccess();
					break;
				}
			}
		}

		/// <summary>
		/// Gives or takes Number of the project's item ItemId; arrows count within one stack.
		/// </summary>
		private void ChangeItem(Event_Item cmd)
		{
			var inventory = PlayManager.PlayingData.Inventory;
			// ItemId is a position in the project's item list, not an Item.Id. A position past the
			// end throws.
			var item = PlayManager.ProjectData.Item.ElementAt(cmd.ItemId);
			for (int n = 0; n < cmd.Number; n++)
			{
				// The entry is looked up again for each unit, because the previous step may have
				// added or removed it. Arrows share one stack: Increase by 3 with none owned adds
				// a stack of 1 and raises it to 3, while other items add one entry per unit.
				// Decrease by 3 on a stack of 2 leaves 1, then removes the stack, then finds
				// nothing to remove.
				var owned = inventory.FirstOrDefault(x => x.Item.Id == item.Id);
				if (cmd.Operation == ItemOperation.Increase)
				{
					if (item.Type == ItemType.Arrow && owned != null)
					{
						owned.Number = (owned.Number ?? 0) + 1;
					}
					else
					{
						inventory.Add(new InventoryItemModel(item) { Number = item.Type == ItemType.Arrow ? 1 : (int?)null });
					}
				}
				else if (owned != null)
				{
					if (item.Type == ItemType.Arrow && owned.Number > 1)
					{
						owned.Number--;
					}
					else
					{
						inventory.Remove(owned);
					}
				}
			}
		}

		/// <summary>
		/// Heal restores the hero's HP; Parameter raises or lowers one of the hero's stats.
		/// </summary>
		private void ChangeStatus(Event_Status cmd)
		{
			var player = PlayManager.PlayingData.PlayerModel;
			if (cmd.Operation == StatusOparation.Heal)
			{
				DungeonPlayModel.CurrentHp = player.HpMax;
				return;
			}
			// The value is added or subtracted with no bound, so a stat can go below zero.
			int value = cmd.ParamOperation == ParameterOperation.Increase ? cmd.ParameterValue : -cmd.ParameterValue;
			switch (cmd.Parameter)
			{
			case Parameter.HpMax:
				player.HpMax += value;
				break;
			case Parameter.Atk:
				player.Atk += value;
				break;
			case Parameter.Def:
				player.Def += value;
				break;
			case Parameter.Agi:
				player.Agi += value;
				break;
			case Parameter.Wis:
				player.Wis += value;
				break;
			}
		}
	}
}
