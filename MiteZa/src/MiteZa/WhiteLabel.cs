/*
 * Names the white-label identities; members have no explicit values, so each number follows
 * declaration order from zero, and inserting a member shifts every later one.
 */
namespace MiteZa;

internal enum WhiteLabel
{
	Renvatix3D,
	BribeTo,
	Bratelor,
	G3D,
	BrileLor3D,
	CyriBex,
	Garneria3D,
	MiraTix,
	MicroForm,
	TalnoNex,
	Rensalix,
	MivimexDental,
	FENVATO,
	CalveDor,
	Telvetix,
	Ixvetix,
	Brinolia,
	Qualavik3D,
	DordaNor,
	CytaRel,
	Intrepid,
	Eldera,
	Sybelix,
	AlbeRio,
	CylaTec,
	Cyronor3D,
	TalroLia,
	ElderaLTE,
	Demo,
	Axtra3d,
	Jaltarix,
	Lorviro,
	PelvaVio,
	ValbeNoCamMC,
	ObleTo,
	Melvivio,
	TorreTro,
	VelvivikCam,
	RenbeVik,
	Ralsarex,
	RenneNex,
	TalroZo,
	WelmeVio
}
