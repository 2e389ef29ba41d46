/*
 * Simulates per-tick damage and healing from timed statuses for a combat log parser. When a status
 * lands, CreateSimulatedDamageState stores a SimulatedDamageState for that source and status on
 * the target. The state holds potency, a per-tick amount fitted to the logged low byte, and crit
 * and direct-hit rates. ProcessTick then either credits a ground tick to the matching state that
 * has waited longest, or splits a combined tick across the target's live simulated states. Each
 * report goes through _reportCombatData and advances UsedTicks and LastTickTimestamp. Those states
 * sit on CombatantState and are shared across calls, so a status must be created before its ticks
 * can be attributed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Definitions;

namespace FFXIV_ACT_Plugin.Parse
{
	public class DoTSimulator : IDoTSimulator
	{
		private readonly IActionList _actionList;
		private readonly IPotencyStatusApplication _statusApplication;
		private readonly ISettingsMediator _settingsMediator;
		private readonly CritDhStatusApplication _critStatusApplication;
		private readonly IDefinitionRepository _definitionRepo;
		private readonly IReportCombatData _reportCombatData;
		private readonly IStatusList _statusList;
		private readonly Random _random;
		/// <summary>
		/// Actions whose recent use by a Kardion giver lets ChooseKardionEffect credit a Kardia
		/// tick to that giver.
		/// </summary>
		private readonly uint[] _kardionActionIds = new uint[]
		{
			ActionId.Dosis, ActionId.Phlegma, ActionId.EukrasianDosis, ActionId.Dyskrasia, ActionId.Toxikon,
			ActionId.DosisII, ActionId.PhlegmaII, ActionId.EukrasianDosisII, ActionId.DosisIII, ActionId.PhlegmaIII,
			ActionId.EukrasianDosisIII, ActionId.DyskrasiaII, ActionId.ToxikonII, ActionId.Pneuma
		};

		public DoTSimulator(
			IActionList actionList, IPotencyStatusApplication statusApplication,
			CritDhStatusApplication critStatusApplication, IDefinitionRepository definitionRepo,
			ISettingsMediator settingsMediator, IStatusList statusList, IReportCombatData reportCombatData)
		{
			_definitionRepo = definitionRepo;
			_actionList = actionList;
			_statusApplication = statusApplication;
			_critStatusApplication = critStatusApplication;
			_settingsMediator = settingsMediator;
			_statusList = statusList;
			_reportCombatData = reportCombatData;
			// One shared generator draws every crit, direct-hit and rounding outcome in
			// SimulateTicks.
			_random = new Random();
		}

		/// <summary>
		/// Statuses without a TimeProc definition are ignored. A missing ActionEffect only logs a
		/// message, except for the listed statuses, and the state is still built with action id 0.
		/// </summary>
		public void CreateSimulatedDamageState(EnvironmentState state, StatusEffect status, CombatantState target)
		{
			if (status.Definition?.TimeProc == null)
				return;

			if (status.ActionEffect == null && status.StatusId != StatusId.Kardia && status.StatusId != StatusId.Kardion
				&& status.StatusId != StatusId.PrimevalImpulse && status.StatusId != StatusId.EarthsResolve && status.StatusId != StatusId.Seraphism)
			{
				_settingsMediator.AddExceptionMessage(status.Timestamp, $"Status Effect {status.StatusId:X2} {status.Definition?.Name} landed on {target.Id:X4} but no ActionEffect found.");
			}

			// Sacred Soil's ground status is skipped when its caster is known and below level 78.
			if (status.StatusId == StatusId.SacredSoilGround && status.ActionEffect != null && state.Combatants.ContainsKey(status.ActionEffect.SourceId) && state.Combatants[status.ActionEffect.SourceId].Level < 78)
				return;

			// For these statuses the reported action name comes from a fixed action rather than
			// from the status's ActionEffect.
			uint? replacementActionId = null;
			if (status.StatusId == StatusId.WheelOfFortune)
				replacementActionId = ActionId.CollectiveUnconcious;
			else if (status.StatusId == StatusId.UndyingFlame)
				replacementActionId = ActionId.Rekindle;
			else if (status.StatusId == StatusId.CrestOfTimeReturned)
				replacementActionId = ActionId.ArcaneCrest;

			// Remove existing Status Effect in case of refresh
			SimulatedDamageState existingDamageState = target.SimulatedDamage.FirstOrDefault(x => x.SourceId == status.SourceId && x.StatusId == status.StatusId);
			// existingDamageState is captured before removal so that its low bytes can stand in
			// when the refreshed status carries no EffectByte2 or EffectByte1.
			target.SimulatedDamage.RemoveAll(x => x.SourceId == status.SourceId && x.StatusId == status.StatusId);

			SimulatedDamageState simulatedDamage = CreateSimulatedDamageState(state, status.Timestamp, replacementActionId ?? status.ActionEffect?.ActionId ?? 0, status.SourceId,
				target.Id, (ushort) status.StatusId, status.EffectByte2 ?? existingDamageState?.AmountLowByte, status.EffectByte1 ?? existingDamageState?.CritLowByte, status.ActionEffect?.TargetIndex ?? 0);
			// A null result (unknown source or target, or no TimeProc) leaves the target without a
			// state for this status.
			if (simulatedDamage != null)
			{
				target.SimulatedDamage.Add(simulatedDamage);
			}
		}

		/// <summary>
		/// Returns null when the source or target is missing from state.Combatants or the status
		/// has no TimeProc. ApplyStatusEffects receives the new state before CalculateAmount and
		/// CalculateCritDh read its potency fields, so this order must be kept.
		/// </summary>
		internal SimulatedDamageState CreateSimulatedDamageState(EnvironmentState state, DateTime timestamp, uint actionId, uint sourceId,
																uint targetId, ushort statusId, byte? lowAmount, byte? lowCrit, int targetIndex)
		{
			if (!state.Combatants.ContainsKey(sourceId))
				return null;

			if (!state.Combatants.ContainsKey(targetId))
				return null;

			CombatantState source = state.Combatants[sourceId];
			CombatantState target = state.Combatants[targetId];
			TimeProc timeProc = _definitionRepo.GetStatusEffectById(statusId)?.TimeProc;
			if (timeProc == null)
			{
				_settingsMediator?.ProcessException(timestamp, $"DoT landed on target {targetId:X4} for Status Id {statusId:X2} but no DoT definition found.");
				return null;
			}

			byte maxTicks = timeProc.MaxTicks;
			byte usedTicks = 0;
			if (statusId == StatusId.Wildfire)
				usedTicks = maxTicks; // If this DoT came from wildfire, we already took its damage as an AoE so we need to adjust UsedTicks accordingly

			// SimulatedAmount starts as the logged low byte, or 0, and keeps that value when
			// CalculateAmount finds no positive potency.
			var simulatedDamage = new SimulatedDamageState
			{
				Timestamp = timestamp,
				ActionName = _actionList.GetActionNameByID(actionId),
				StatusId = statusId,
				SourceId = sourceId,
				TargetId = targetId,
				AmountLowByte = lowAmount,
				CritLowByte = lowCrit,
				TickType = timeProc.Type,
				UsedTicks = usedTicks,
				MaxTicks = maxTicks,
				CalculatedPotency = timeProc.Potency,
				CalculatedPotencyMultiplier = 1.0,
				AppliedStatusEffects = "",
				AppliedCritStatusList = "",
				SimulatedAmount = lowAmount ?? 0
			};

			if (actionId == ActionId.KaeshiHiganbana && statusId == StatusId.Higanbana)
				simulatedDamage.CalculatedPotency += 15; // 15 base potency for Higanbana

			// Halved for any target after the first in the action's target list.
			if (statusId == StatusId.BladeOfValor && targetIndex > 0)
				simulatedDamage.CalculatedPotency /= 2;

			_statusApplication.ApplyStatusEffects(timestamp, source, target, simulatedDamage, state.ZoneId, actionId, state.EchoBuff);

			CalculateAmount(simulatedDamage, source);
			
			CalculateCritDh(simulatedDamage, timestamp, source, target);

			return simulatedDamage;
		}

		/// <summary>
		/// The ratio is the source's tracked heal or damage potency as fits the state. If that is
		/// null or 0, the other kind is used, and 1 is used if that is null. When a low byte is
		/// logged, the result is the value nearest the estimate that ends in that byte. Example:
		/// estimate 1250, low byte 230: (1250-230)/256 = 3.98 rounds to 4, and 4&lt;&lt;8 + 230 =
		/// 1254.
		/// </summary>
		private void CalculateAmount(SimulatedDamageState damageState, CombatantState sourceState)
		{
			damageState.AppliedPotencyMultiplier = (damageState.IsHeal ? sourceState.Tracking.HealPotency : sourceState.Tracking.DamagePotency) ?? 0;
			if (damageState.AppliedPotencyMultiplier == 0)
				damageState.AppliedPotencyMultiplier = (damageState.IsHeal ? sourceState.Tracking.DamagePotency : sourceState.Tracking.HealPotency) ?? 1;

			if (damageState.CalculatedPotency > 0)
			{
				// The cast to uint truncates the product toward zero.
				var unitAmation = (uint)(damageState.CalculatedPotency * damageState.CalculatedPotencyMultiplier * damageState.AppliedPotencyMultiplier);
				if (damageState.AmountLowByte != null && unitAmation >= damageState.AmountLowByte)
				{
					var simulatedAmountHigh = (byte)Math.Round((unitAmation - (damageState.AmountLowByte ?? 0)) / 256M);
					damageState.SimulatedAmount = (uint)((simulatedAmountHigh << 8 ) + ( damageState.AmountLowByte ?? 0) ); // Incorporate known data from log
				}
				else
					damageState.SimulatedAmount = unitAmation;
			}
		}
		
		/// <summary>
		/// A logged crit byte is read as thousandths and then raised in 0.255 steps until it is
		/// within 0.125 of the computed rate. Example: byte 50 gives 0.05; computed 0.35 moves it
		/// to 0.305 and it stops. Direct-hit rate is always the computed value.
		/// </summary>
		private void CalculateCritDh(SimulatedDamageState damageState, DateTime timestamp, CombatantState sourceState, CombatantState targetState)
		{
			double critRate = _critStatusApplication.CalculateCrit(damageState, timestamp, sourceState, targetState, null);
			if (damageState.CritLowByte != null)
			{
				damageState.CalculatedCritRate = (damageState.CritLowByte ?? 0) / 1000d;
				while ((critRate - damageState.CalculatedCritRate) > 0.125) // Account for logging issues where side effect critrate buffs are referencing the CDH boost gained at the time the status first applied, but then continue to update
					damageState.CalculatedCritRate += 0.255;
			}
			else
				damageState.CalculatedCritRate = critRate;

			// A rate above 1 is discarded in favour of the raw low-byte reading.
			if (damageState.CalculatedCritRate > 1) damageState.CalculatedCritRate = (damageState.CritLowByte ?? 0.05) / 1000d;
			var directHitRate = _critStatusApplication.CalculateDirectHit(damageState, timestamp, sourceState, null);
			damageState.CalculatedDirectHitRate = directHitRate;
		}
		/// <summary>
		/// With ShowRealDoTTicks on, the raw combined tick is reported first with source 0. Amounts
		/// are split as Value = low 16 bits, Flags1 = bits above, and Flags2 0x40 when over 0xFFFF;
		/// for example 70000 (0x11170) gives 0x1170, 1 and 0x40. A nonzero statusId takes the
		/// ground path, and zero takes the splitting path.
		/// </summary>
		public void ProcessTick(EnvironmentState state, DateTime timestamp, bool isHoT, uint targetId, uint statusId, uint amount, uint targetCurrentHp, uint targetMaxHp, uint sourceId)
		{
			if (_settingsMediator.ParseSettings.ShowRealDoTTicks)
				_reportCombatData.AddDoTEntry(state, timestamp, 0, targetId, new DoTEffectEntry
				{
					ActionName = isHoT ? "Real HoT Tick" : "Real DoT Tick",
					Value = (ushort) amount,
					EntryType = isHoT ? EffectEntryType.Heal : EffectEntryType.Damage,
					Flags2 = (byte) (amount > 0xFFFFU ? 0x40 : 0x00),
					Flags1 = (byte) (amount / 0x10000U)
				}, isHoT);

			if (statusId > 0)
			{
				AddGroundAoeEntry(state, timestamp, isHoT, targetId, statusId, amount, targetCurrentHp, targetMaxHp, sourceId);
			}
			else
			{
				SimulateTicks(state, timestamp, isHoT, targetId, statusId, amount, targetCurrentHp, targetMaxHp);
			}
		}

		private void AddGroundAoeEntry(EnvironmentState state, DateTime timestamp, bool isHoT, uint targetId, uint statusId, uint amount, uint targetCurrentHp, uint targetMaxHp, uint sourceId)
		{
			var actionName = _statusList.GetStatusNameByID(statusId);

			// This means this is a real ground AoE event
			if (sourceId != 0)
			{
				_reportCombatData.AddDoTEntry(state, timestamp, sourceId, targetId, new DoTEffectEntry
				{
					AppliedStatusEffects = "",
					SourceCritRate = 0,
					ActionName = actionName ?? "",
					Value = (ushort) (amount & 0xFFFF),
					Flags2 = (byte) (amount > 0xFFFFU ? 0x40 : 0x00),
					Flags1 = (byte) (amount / 0x10000U),
					EntryType = isHoT ? EffectEntryType.Damage : EffectEntryType.Heal,
					AmountByte = 0,
					CritByte = 0,
					OverHealAmount = (uint) (isHoT ? CalculateOverHealAmount(amount, targetCurrentHp, targetMaxHp) : 0)
				}, isHoT);

				return;
			}

			// Collects ground-type states for this status from every combatant that still carries
			// the status.
			var tickingDamageStates = state.Combatants
				.SelectMany(c => c.Value.SimulatedDamage.Where(x => (x.TickType == TimeProc.TickType.GroundDamage || x.TickType == TimeProc.TickType.GroundHeal)
				                                                  && x.StatusId == statusId &&
				                                                  c.Value.StatusEffects.Any(y => y.StatusId == x.StatusId))).ToList();

			// Kardia ticks use only the single synthetic state from ChooseKardionEffect, or none.
			if (statusId == StatusId.Kardia && state.Combatants.ContainsKey(targetId))
				tickingDamageStates = ChooseKardionEffect(state, timestamp, statusId, targetId);

			if (tickingDamageStates.Any())
			{
				// Picks the state that has gone longest without a tick. A state that has never
				// ticked counts from 3 seconds before it was applied: applied 1 s ago it scores 4
				// s and beats one that ticked 3.5 s ago.
				var lastAppliedDamageState = tickingDamageStates.OrderByDescending(x => timestamp.Subtract(x.LastTickTimestamp == DateTime.MinValue ? x.Timestamp.AddSeconds(-3) : x.LastTickTimestamp).TotalMilliseconds).First();
				_reportCombatData.AddDoTEntry(state, timestamp, lastAppliedDamageState.SourceId, targetId, new DoTEffectEntry
				{
					AppliedStatusEffects = "",
					SourceCritRate = 0,
					ActionName = actionName ?? "",
					Value = (ushort) (amount & 0xFFFF),
					Flags2 = (byte) (amount > 0xFFFFU ? 0x40 : 0x00),
					Flags1 = (byte) (amount / 0x10000U),
					EntryType = isHoT ? EffectEntryType.Damage : EffectEntryType.Heal,
					AmountByte = lastAppliedDamageState.AmountLowByte ?? 0,
					CritByte = lastAppliedDamageState.CritLowByte ?? 0,
					OverHealAmount = (uint) (isHoT ? CalculateOverHealAmount(amount, targetCurrentHp, targetMaxHp) : 0)
				}, isHoT);

				// For Kardia this updates a throwaway state, so only IsKardionApplied on the
				// ActionEffect persists.
				lastAppliedDamageState.UsedTicks++;
				lastAppliedDamageState.LastTickTimestamp = timestamp;
			}
			else
			{
				// No matching state, so the tick is reported unattributed.
				_reportCombatData.AddDoTEntry(state, timestamp, 0, targetId, new DoTEffectEntry
				{
					ActionName = actionName ?? "",
					Value = (ushort) (amount & 0xFFFF),
					Flags2 = (byte) (amount > 0xFFFFU ? 0x40 : 0x00),
					Flags1 = (byte) (amount / 0x10000U),
					EntryType = isHoT ? EffectEntryType.Damage : EffectEntryType.Heal,
					OverHealAmount = (uint) (isHoT ? CalculateOverHealAmount(amount, targetCurrentHp, targetMaxHp) : 0)
				}, isHoT);
			}
		}

		/// <summary>
		/// For each Kardion giver on the target, it takes that giver's earliest unused qualifying
		/// action from the last 3000 ms. The earliest of these across all givers is credited and
		/// marked IsKardionApplied, so one action feeds at most one tick. Returns an empty list or
		/// a single entry. The caller must ensure targetId exists in state.Combatants.
		/// </summary>
		private List<SimulatedDamageState> ChooseKardionEffect(EnvironmentState state, DateTime timestamp, uint statusId, uint targetId)
		{
			var result = new List<SimulatedDamageState>();
			var kardionSourceIds = state.Combatants[targetId].StatusEffects.Where(x => x.StatusId == StatusId.Kardion).Select(x => x.SourceId).ToArray();
			var chosenActionEffects = new List<ActionEffect>();
			for (int i = 0; i < kardionSourceIds.Length; i++)
			{
				if (!state.Combatants.TryGetValue(kardionSourceIds[i], out var kardionSourceState))
					continue;

				var chosenActionEffect = kardionSourceState.ActionEffects.Where(x => !x.IsKardionApplied &&
				                                                         timestamp.Subtract(x.Timestamp).TotalMilliseconds < 3000 &&
				                                                         _kardionActionIds.Contains(x.ActionId))
					.OrderBy(x => x.Timestamp).FirstOrDefault();
				if (chosenActionEffect != null)
					chosenActionEffects.Add(chosenActionEffect);
			}

			if (chosenActionEffects.Any())
			{
				ActionEffect firstActionEffect = chosenActionEffects.OrderBy(x => x.Timestamp).First();
				firstActionEffect.IsKardionApplied = true;

				result.Add(new SimulatedDamageState
				{
					SourceId = firstActionEffect.SourceId,
					StatusId = statusId,
					Timestamp = timestamp,
				});
			}

			return result;
		}

		/// <summary>
		/// Returns the part of amount above the target's missing HP. Example: 9000/10000 HP healed
		/// by 1500 gives 500; at full HP the whole amount is returned.
		/// </summary>
		private uint CalculateOverHealAmount(uint amount, uint currentHp, uint maxHp)
		{
			uint overHealAmount = currentHp >= maxHp ? 0 : maxHp - currentHp;
			if (amount >= overHealAmount)
				return amount - overHealAmount;
			else
				return 0;
		}

		/// <summary>
		/// Throws LookupException for an unknown target. Candidates match the heal or damage kind,
		/// have not ticked in the last 2700 ms, and are still backed by a status from the same
		/// source.
		/// </summary>
		private void SimulateTicks(EnvironmentState state, DateTime timestamp, bool isHoT, uint targetId, uint statusId, uint amount, uint targetCurrentHp, uint targetMaxHp)
		{
			if (!state.Combatants.ContainsKey(targetId))
			{
				throw new LookupException($"Cannot find Target Id {targetId:X4} to simulate incoming {(isHoT ? "HoT" : "DoT")} Status Id {statusId:X2}");
			}
			var target = state.Combatants[targetId];
			var targetSimulatedDamage = target.SimulatedDamage.Where(x => 
				( isHoT ? x.TickType == TimeProc.TickType.Heal : x.TickType == TimeProc.TickType.Damage )
				&& timestamp.Subtract(x.LastTickTimestamp).TotalMilliseconds > 2700
				&& target.StatusEffects.Any(y =>  y.SourceId == x.SourceId && y.StatusId == x.StatusId)).ToList();

			// Exhausted states are dropped only when several compete, so a lone state keeps
			// ticking past MaxTicks.
			if (targetSimulatedDamage.Count > 1) targetSimulatedDamage = targetSimulatedDamage.Where(x => x.MaxTicks > x.UsedTicks).ToList();
			
			if (!targetSimulatedDamage.Any())
			{
				// HoTs on ids above 0x40000000 and DoTs on ids below it return silently. Other
				// misses are logged only when ShowRealDoTTicks is on.
				if (isHoT && targetId > 0x40000000U || !isHoT && targetId < 0x40000000U)
					return;
				
				if (_settingsMediator.ParseSettings.ShowRealDoTTicks)
					_settingsMediator?.ProcessException(timestamp, $"Combined {(isHoT ? "HoT" : "DoT")} landed on target [{targetId:X4}] but no effect found.");
				return;
			}

			foreach (SimulatedDamageState simulatedDamage in targetSimulatedDamage)
			{
				var actionName = _statusList.GetStatusNameByID(simulatedDamage.StatusId);
				double trueValue = simulatedDamage.SimulatedAmount;
				// Each roll succeeds when Next(1000) is below the rate in thousandths. Direct hit
				// is never rolled for HoTs.
				bool critTesting = _random.Next(1000) < simulatedDamage.CalculatedCritRate * 1000;
				bool directhitTesting = !isHoT && _random.Next(1000) < simulatedDamage.CalculatedDirectHitRate * 1000;

				// With no crit buff, a rate of 0.2 gives a multiplier of 1.55. Results below 1.4
				// are raised to 1.4.
				var sourceCritAmount = simulatedDamage.CalculatedCritRate - simulatedDamage.CritBuffAmount / 100 + 1.35;
				if (sourceCritAmount < 1.4) sourceCritAmount = 1.4;
				
				// Individual mode scales by the crit multiplier, by 1.25, or by both, according to
				// the rolls, truncating the result.
				if (_settingsMediator.ParseSettings.SimulateIndividualDoTCrits)
				{
					if (critTesting && directhitTesting)
						trueValue = (int) (trueValue * sourceCritAmount * 1.25);
					else if (critTesting)
						trueValue = (int) (trueValue * sourceCritAmount);
					else if (directhitTesting)
						trueValue = (int) (trueValue * 1.25);
				}
				else
				{
					// Example: base 1000, crit 0.2 at 1.55 and direct hit 0.1 give 1000 × 1.11 ×
					// 1.025 = 1137.75, reported as 1138 with chance 0.75 and 1137 otherwise.
					var averageDamage = trueValue * (1 + (sourceCritAmount - 1) * simulatedDamage.CalculatedCritRate) * (1 + 0.25 * simulatedDamage.CalculatedDirectHitRate);
					trueValue = (int)Math.Floor(averageDamage) + (averageDamage % 1 > _random.NextDouble() ? 1 : 0); // When critical hits are simulated FFXIV seems to randomly round up or down
				}

				// Hack for Dot Ticks that have no effect on amounts
				if (amount == 0) trueValue = 0;

				// Param0 takes 0x20 for a crit roll and 0x40 for a direct-hit roll, even in
				// average mode where the rolls did not scale the value. The " (*)" suffix marks
				// the entry as simulated.
				_reportCombatData.AddDoTEntry(state, timestamp, simulatedDamage.SourceId, targetId, new DoTEffectEntry
				{
					AppliedPotencyMultiplier = simulatedDamage.AppliedPotencyMultiplier,
					DoTBaseDamage = simulatedDamage.SimulatedAmount,
					AppliedStatusEffects = simulatedDamage.AppliedStatusEffects,
					AppliedCritStatusList = simulatedDamage.AppliedCritStatusList,
					AppliedDhStatusList = simulatedDamage.AppliedDirectHitStatusList,
					SourceCritRate = simulatedDamage.CalculatedCritRate,
					SourceDirectHitRate = simulatedDamage.CalculatedDirectHitRate,
					ActionName = actionName + " (*)",
					Value = (ushort) ((int) trueValue & 0xFFFF),
					Flags2 = (byte) (trueValue > 0xFFFFU ? 0x40 : 0x00),
					Flags1 = (byte) (trueValue / 0x10000U),
					EntryType = EffectEntryType.Damage,
					Param0 = (byte)((critTesting ? 0x20 : 0) + (directhitTesting ? 0x40 : 0)),
					AmountByte = simulatedDamage.AmountLowByte ?? 0,
					CritByte = simulatedDamage.CritLowByte ?? 0,
					OverHealAmount = (uint) (isHoT ? CalculateOverHealAmount((uint) trueValue, targetCurrentHp, targetMaxHp) : 0)
				}, isHoT);

				// These fields feed the 2700 ms window and the MaxTicks filter for the next tick.
				simulatedDamage.UsedTicks++;
				simulatedDamage.LastTickTimestamp = timestamp;
			}
		}

		/// <summary>
		/// Reports the deferred amount unattributed (source 0), named after its status, with
		/// overheal only for HoT events.
		/// </summary>
		public void ProcessRemovedDeferredTick(EnvironmentState state, DateTime timestamp, DeferredEvent deferredEvent)
		{
			var actionName = _statusList.GetStatusNameByID(deferredEvent.StatusId);
			_reportCombatData.AddDoTEntry(state, timestamp, 0, deferredEvent.TargetId, new DoTEffectEntry
			{
				AppliedStatusEffects = "",
				SourceCritRate = 0,
				ActionName = actionName ?? "",
				Value = (ushort) (deferredEvent.Amount & 0xFFFF),
				Flags2 = (byte) (deferredEvent.Amount > 0xFFFFU ? 0x40 : 0x00),
				Flags1 = (byte) (deferredEvent.Amount / 0x10000U),
				EntryType = EffectEntryType.Damage,
				AmountByte = 0,
				CritByte = 0,
				OverHealAmount = (uint) (deferredEvent.Type == DeferredEvent.EventType.HoT 
					? CalculateOverHealAmount(deferredEvent.Amount, deferredEvent.TargetCurrentHp, deferredEvent.TargetMaxHp) : 0)
			}, deferredEvent.Type == DeferredEvent.EventType.HoT);
		}

		/// <summary>
		/// Only Pneuma is handled. Targets qualify if they hold a Pneuma deferred event from the
		/// last 500 ms. On each such target, every Pneuma deferred event, of any age, is credited
		/// to sourceId and then removed.
		/// </summary>
		public void ProcessPneumaTick(EnvironmentState state, DateTime timestamp, uint actionId, uint sourceId)
		{
			uint statusId;
			if (actionId == ActionId.Pneuma)
				statusId = StatusId.Pneuma;
			else
				return;

			var targets = state.Combatants.Values.Where(x => x.DeferredEvents.Any(y => y.StatusId == statusId && timestamp.Subtract(y.Timestamp).TotalMilliseconds < 500)).ToList();
			var actionName = _actionList.GetActionNameByID(actionId);
			for (int i = 0; i < targets.Count; i++)
			{
				CombatantState target = targets[i];
				// The loop walks backward so that RemoveAt does not skip the following entry.
				for (int j = target.DeferredEvents.Count - 1; j >= 0; j--)
				{
					DeferredEvent deferredEvent = target.DeferredEvents[j];
					if (deferredEvent.StatusId == statusId)
					{
						_reportCombatData.AddDoTEntry(state, timestamp, sourceId, target.Id, new DoTEffectEntry
						{
							AppliedStatusEffects = "",
							SourceCritRate = 0,
							ActionName = actionName ?? "",
							Value = (ushort)(deferredEvent.Amount & 0xFFFF),
							Flags2 = (byte)(deferredEvent.Amount > 0xFFFFU ? 0x40 : 0x00),
							Flags1 = (byte)(deferredEvent.Amount / 0x10000U),
							EntryType = EffectEntryType.Damage,
							AmountByte = 0,
							CritByte = 0,
							OverHealAmount = (uint) (deferredEvent.Type == DeferredEvent.EventType.HoT 
								? CalculateOverHealAmount(deferredEvent.Amount, deferredEvent.TargetCurrentHp, deferredEvent.TargetMaxHp) : 0)
						}, true);

						target.DeferredEvents.RemoveAt(j);
					}
				}
			}
		}
	}
}
