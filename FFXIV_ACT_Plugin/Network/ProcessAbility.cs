/*
 * Stores six collaborators in read-only fields: log output, log formatter, skill list, combatant
 * manager, buff manager and the parsed-line event source. The constructor sets them once, and the
 * class has no other members that use them.
 */
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using FFXIV_ACT_Plugin.Resource;
using Machina.FFXIV.Headers;
using Machina.FFXIV.Headers.Korean;

namespace FFXIV_ACT_Plugin.Network
{
    public class ProcessAbility
    {        
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly ISkillList _skillList;
        private readonly ICombatantManager _combatantManager;
        private readonly INetworkBuffManager _buffManager;
        private readonly DataEvent _dataEvent;

        /// <summary>
        /// Each argument is assigned directly without a null check; dataEvent comes third in the
        /// parameter list although its field is declared last.
        /// </summary>
        public ProcessAbility(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, ISkillList skillList, ICombatantManager combatantManager, INetworkBuffManager buffManager)
        {
             _logOutput = logOutput;
             _logFormat = logFormat;
             _skillList = skillList;
             _combatantManager = combatantManager;
             _buffManager = buffManager;
             _dataEvent = dataEvent;
        }
    }
}
