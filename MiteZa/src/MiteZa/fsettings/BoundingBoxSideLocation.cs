/*
 * Holds 27 members, one for each combination of min, mid and end on X, Y and Z, with Z changing
 * fastest. The value is 9x+3y+z with min=0, mid=1, end=2; for example, Xmid_Yend_Zmin is 9+6+0=15.
 */
namespace MiteZa.fsettings;
public enum BoundingBoxSideLocation
	{
		Xmin_Ymin_Zmin,
		Xmin_Ymin_Zmid,
		Xmin_Ymin_Zend,
		Xmin_Ymid_Zmin,
		Xmin_Ymid_Zmid,
		Xmin_Ymid_Zend,
		Xmin_Yend_Zmin,
		Xmin_Yend_Zmid,
		Xmin_Yend_Zend,
		Xmid_Ymin_Zmin,
		Xmid_Ymin_Zmid,
		Xmid_Ymin_Zend,
		Xmid_Ymid_Zmin,
		Xmid_Ymid_Zmid,
		Xmid_Ymid_Zend,
		Xmid_Yend_Zmin,
		Xmid_Yend_Zmid,
		Xmid_Yend_Zend,
		Xmax_Ymin_Zmin,
		Xmax_Ymin_Zmid,
		Xmax_Ymin_Zend,
		Xmax_Ymid_Zmin,
		Xmax_Ymid_Zmid,
		Xmax_Ymid_Zend,
		Xmax_Yend_Zmin,
		Xmax_Yend_Zmid,
		Xmax_Yend_Zend
	}
