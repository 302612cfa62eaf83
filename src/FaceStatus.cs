/*
 * Shows the player's status panel: name, money, crystal, level, experience gauge and action points
 * with a countdown to the next recovery. ReflectUserStatus fills all of it from the player models
 * and then calls UpdateStamina, which can also be called alone to refresh the action display and
 * timer.
 */
using UnityEngine;


public class FaceStatus : MonoBehaviour {
	
	public TextMesh m_LabelName         = null;
	
	[SerializeField]
	private PrefabLocator _levelIconTextLocator;
	private EquipmentStatusIconText levelIconText {
		get {
			return _levelIconTextLocator.GetInstance<EquipmentStatusIconText>();
		}
	}
	public GaugeController m_GaugeExp  = null;

	public TextMesh m_LabelCrystal      = null;
	public TextMesh m_LabelMoney		= null;

	public GameObject m_TimeGorup		    = null;
	public TextMesh m_LabelActionRefreshTimeLeft= null;
	public TextMesh m_LabelAction			= null;
	public GaugeController m_GaugeAction	    = null;

	static readonly System.DateTime m_UnixEpoch = MyModel.UnixEpoch;

	private string CalcLeftTime ( int refreshAt, int interval ) {
		
		// Seconds left are the interval minus time since refreshAt modulo the interval: interval
		// 300, refreshAt 1000, now 1420 gives 420 % 300 = 120, so 180 left, shown "03:00"; on an
		// exact multiple the full interval is shown.
		int current	= LocalCacheManager.I.ServerDate.CurrentUnixTime();
		int unix	= interval - (current - refreshAt) % interval;

		int minutes	= unix / 60;
		int seconds	= unix % 60;

		return string.Format( "{0:00}:{1:00}", minutes, seconds );
	}

	public void ReflectUserStatus (MyModel mm, MyExtModel myExt) {
		m_LabelName.text   = mm.name;

		m_LabelMoney.text  = mm.money.ToString();
		m_LabelCrystal.text= myExt.gold.ToString();
		
		levelIconText.SetIconIndex(StatusIconIndex.LEVEL);
		// A plain number has no '/', so the level uses the single-value layout.
		levelIconText.SetText (mm.lv.ToString());

		m_GaugeExp.Reset();
		// The exp gauge is filled only when requiredExperience is positive, which keeps the ratio
		// from dividing by zero; otherwise it stays reset.
		if ( mm.requiredExperience > 0 ){
			m_GaugeExp.SetValue( (float)mm.experience / (float)mm.requiredExperience, 0, null );
		}

		UpdateStamina (mm);
	}

	private void InitStaminaGauge( MyModel mm )
	{
		m_GaugeAction.Reset();
	}

	public void UpdateStamina( MyModel mm ) {
		int current	= mm.CurrentAction;

		m_LabelAction.text	    = current.ToString() + "/" + mm.maxAction.ToString();

		// The countdown group shows only while action is below max, and its text is cleared when
		// hidden.
		if ( current != mm.maxAction ) { //when maxAction not reached
			m_TimeGorup.SetActive( true );
			m_LabelActionRefreshTimeLeft.text       = CalcLeftTime( mm.refActionAt, mm.RecoverySec);
		} else {
			m_TimeGorup.SetActive( false );
			m_LabelActionRefreshTimeLeft.text       = string.Empty;
		}
		// The gauge fill is current over max, for example 30/60 giving 0.5.
		m_GaugeAction.SetValue( (float)current/ (float)mm.maxAction, 0, null );
	}

}
