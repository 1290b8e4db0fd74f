/// <summary>
/// Holds a fixed table of CompositeKey values plus one mutable ready flag. The constructor builds
/// the keys from pairs of integer literals. The keys are public readonly fields, so after
/// construction callers can only read them. The ready flag is the only state that changes later:
/// SetReady writes it and GetReady reads it back.
/// </summary>
internal sealed class ItemRegistry
{
	/// <summary>
	/// Key001 through Key215 are public readonly fields. The constructor is therefore the only
	/// place that can assign them, and code elsewhere reads them by name.
	/// </summary>
	public readonly CompositeKey Key001;

	public readonly CompositeKey Key002;

	public readonly CompositeKey Key003;

	public readonly CompositeKey Key004;

	public readonly CompositeKey Key005;

	public readonly CompositeKey Key006;

	public readonly CompositeKey Key007;

	public readonly CompositeKey Key008;

	public readonly CompositeKey Key009;

	public readonly CompositeKey Key010;

	public readonly CompositeKey Key011;

	public readonly CompositeKey Key012;

	public readonly CompositeKey Key013;

	public readonly CompositeKey Key014;

	public readonly CompositeKey Key015;

	public readonly CompositeKey Key016;

	public readonly CompositeKey Key017;

	public readonly CompositeKey Key018;

	public readonly CompositeKey Key019;

	public readonly CompositeKey Key020;

	public readonly CompositeKey Key021;

	public readonly CompositeKey Key022;

	public readonly CompositeKey Key023;

	public readonly CompositeKey Key024;

	public readonly CompositeKey Key025;

	public readonly CompositeKey Key026;

	public readonly CompositeKey Key027;

	public readonly CompositeKey Key028;

	/// <summary>
	/// This field sits between Key028 and Key029 but has nothing to do with the keys. The
	/// constructor never sets it, so it starts false, the default for bool fields, and only
	/// SetReady changes it.
	/// </summary>
	private bool ready;

	public readonly CompositeKey Key029;

	public readonly CompositeKey Key030;

	public readonly CompositeKey Key031;

	public readonly CompositeKey Key032;

	public readonly CompositeKey Key033;

	public readonly CompositeKey Key034;

	public readonly CompositeKey Key035;

	public readonly CompositeKey Key036;

	public readonly CompositeKey Key037;

	public readonly CompositeKey Key038;

	public readonly CompositeKey Key039;

	public readonly CompositeKey Key040;

	public readonly CompositeKey Key041;

	public readonly CompositeKey Key042;

	public readonly CompositeKey Key043;

	public readonly CompositeKey Key044;

	public readonly CompositeKey Key045;

	public readonly CompositeKey Key046;

	public readonly CompositeKey Key047;

	public readonly CompositeKey Key048;

	public readonly CompositeKey Key049;

	public readonly CompositeKey Key050;

	public readonly CompositeKey Key051;

	public readonly CompositeKey Key052;

	public readonly CompositeKey Key053;

	public readonly CompositeKey Key054;

	public readonly CompositeKey Key055;

	public readonly CompositeKey Key056;

	public readonly CompositeKey Key057;

	public readonly CompositeKey Key058;

	public readonly CompositeKey Key059;

	public readonly CompositeKey Key060;

	public readonly CompositeKey Key061;

	public readonly CompositeKey Key062;

	public readonly CompositeKey Key063;

	public readonly CompositeKey Key064;

	public readonly CompositeKey Key065;

	public readonly CompositeKey Key066;

	public readonly CompositeKey Key067;

	public readonly CompositeKey Key068;

	public readonly CompositeKey Key069;

	public readonly CompositeKey Key070;

	public readonly CompositeKey Key071;

	public readonly CompositeKey Key072;

	public readonly CompositeKey Key073;

	public readonly CompositeKey Key074;

	public readonly CompositeKey Key075;

	public readonly CompositeKey Key076;

	public readonly CompositeKey Key077;

	public readonly CompositeKey Key078;

	public readonly CompositeKey Key079;

	public readonly CompositeKey Key080;

	public readonly CompositeKey Key081;

	public readonly CompositeKey Key082;

	public readonly CompositeKey Key083;

	public readonly CompositeKey Key084;

	public readonly CompositeKey Key085;

	public readonly CompositeKey Key086;

	public readonly CompositeKey Key087;

	public readonly CompositeKey Key088;

	public readonly CompositeKey Key089;

	public readonly CompositeKey Key090;

	public readonly CompositeKey Key091;

	public readonly CompositeKey Key092;

	public readonly CompositeKey Key093;

	public readonly CompositeKey Key094;

	public readonly CompositeKey Key095;

	public readonly CompositeKey Key096;

	public readonly CompositeKey Key097;

	public readonly CompositeKey Key098;

	public readonly CompositeKey Key099;

	public readonly CompositeKey Key100;

	public readonly CompositeKey Key101;

	public readonly CompositeKey Key102;

	public readonly CompositeKey Key103;

	public readonly CompositeKey Key104;

	public readonly CompositeKey Key105;

	public readonly CompositeKey Key106;

	public readonly CompositeKey Key107;

	public readonly CompositeKey Key108;

	public readonly CompositeKey Key109;

	public readonly CompositeKey Key110;

	public readonly CompositeKey Key111;

	public readonly CompositeKey Key112;

	public readonly CompositeKey Key113;

	public readonly CompositeKey Key114;

	public readonly CompositeKey Key115;

	public readonly CompositeKey Key116;

	public readonly CompositeKey Key117;

	public readonly CompositeKey Key118;

	public readonly CompositeKey Key119;

	public readonly CompositeKey Key120;

	public readonly CompositeKey Key121;

	public readonly CompositeKey Key122;

	public readonly CompositeKey Key123;

	public readonly CompositeKey Key124;

	public readonly CompositeKey Key125;

	public readonly CompositeKey Key126;

	public readonly CompositeKey Key127;

	public readonly CompositeKey Key128;

	public readonly CompositeKey Key129;

	public readonly CompositeKey Key130;

	public readonly CompositeKey Key131;

	public readonly CompositeKey Key132;

	public readonly CompositeKey Key133;

	public readonly CompositeKey Key134;

	public readonly CompositeKey Key135;

	public readonly CompositeKey Key136;

	public readonly CompositeKey Key137;

	public readonly CompositeKey Key138;

	public readonly CompositeKey Key139;

	public readonly CompositeKey Key140;

	public readonly CompositeKey Key141;

	public readonly CompositeKey Key142;

	public readonly CompositeKey Key143;

	public readonly CompositeKey Key144;

	public readonly CompositeKey Key145;

	public readonly CompositeKey Key146;

	public readonly CompositeKey Key147;

	public readonly CompositeKey Key148;

	public readonly CompositeKey Key149;

	public readonly CompositeKey Key150;

	public readonly CompositeKey Key151;

	public readonly CompositeKey Key152;

	public readonly CompositeKey Key153;

	public readonly CompositeKey Key154;

	public readonly CompositeKey Key155;

	public readonly CompositeKey Key156;

	public readonly CompositeKey Key157;

	public readonly CompositeKey Key158;

	public readonly CompositeKey Key159;

	public readonly CompositeKey Key160;

	public readonly CompositeKey Key161;

	public readonly CompositeKey Key162;

	public readonly CompositeKey Key163;

	public readonly CompositeKey Key164;

	public readonly CompositeKey Key165;

	public readonly CompositeKey Key166;

	public readonly CompositeKey Key167;

	public readonly CompositeKey Key168;

	public readonly CompositeKey Key169;

	public readonly CompositeKey Key170;

	public readonly CompositeKey Key171;

	public readonly CompositeKey Key172;

	public readonly CompositeKey Key173;

	public readonly CompositeKey Key174;

	public readonly CompositeKey Key175;

	public readonly CompositeKey Key176;

	public readonly CompositeKey Key177;

	public readonly CompositeKey Key178;

	public readonly CompositeKey Key179;

	public readonly CompositeKey Key180;

	public readonly CompositeKey Key181;

	public readonly CompositeKey Key182;

	public readonly CompositeKey Key183;

	public readonly CompositeKey Key184;

	public readonly CompositeKey Key185;

	public readonly CompositeKey Key186;

	public readonly CompositeKey Key187;

	public readonly CompositeKey Key188;

	public readonly CompositeKey Key189;

	public readonly CompositeKey Key190;

	public readonly CompositeKey Key191;

	public readonly CompositeKey Key192;

	public readonly CompositeKey Key193;

	public readonly CompositeKey Key194;

	public readonly CompositeKey Key195;

	public readonly CompositeKey Key196;

	public readonly CompositeKey Key197;

	public readonly CompositeKey Key198;

	public readonly CompositeKey Key199;

	public readonly CompositeKey Key200;

	public readonly CompositeKey Key201;

	public readonly CompositeKey Key202;

	public readonly CompositeKey Key203;

	public readonly CompositeKey Key204;

	public readonly CompositeKey Key205;

	public readonly CompositeKey Key206;

	public readonly CompositeKey Key207;

	public readonly CompositeKey Key208;

	public readonly CompositeKey Key209;

	public readonly CompositeKey Key210;

	public readonly CompositeKey Key211;

	public readonly CompositeKey Key212;

	public readonly CompositeKey Key213;

	public readonly CompositeKey Key214;

	public readonly CompositeKey Key215;

	/// <summary>
	/// The constructor takes no arguments and passes only literals to CompositeKey. Two registries
	/// built this way therefore get the same inputs under the same key names, and no key is
	/// computed from another.
	/// </summary>
	public ItemRegistry()
	{
		// The assignments do not follow the numeric order of the field names. The name on the left
		// decides which field a value lands in, not the line's position in this list.
		this.Key211 = new CompositeKey(-586931705, 3);
		// The second argument here is 11, the value most lines in this constructor pass. Other
		// lines use 0, 1, 2, 3, 4, 6, 8, 9, 10 or 12.
		this.Key080 = new CompositeKey(-1484267489, 11);
		this.Key041 = new CompositeKey(1453936605, 11);
		this.Key206 = new CompositeKey(1630433871, 11);
		this.Key085 = new CompositeKey(-122095201, 1);
		this.Key066 = new CompositeKey(-1078691478, 11);
		this.Key143 = new CompositeKey(-1972022865, 11);
		this.Key007 = new CompositeKey(656837066, 11);
		this.Key161 = new CompositeKey(582552585, 11);
		this.Key169 = new CompositeKey(2091390179, 11);
		this.Key194 = new CompositeKey(1932342599, 11);
		this.Key172 = new CompositeKey(777063794, 11);
		this.Key180 = new CompositeKey(-531488912, 11);
		this.Key035 = new CompositeKey(-1981702674, 2);
		this.Key132 = new CompositeKey(-1782506988, 2);
		this.Key038 = new CompositeKey(-780476996, 11);
		this.Key107 = new CompositeKey(1811065693, 2);
		this.Key147 = new CompositeKey(618343700, 11);
		this.Key082 = new CompositeKey(-679457705, 6);
		this.Key195 = new CompositeKey(-1021768853, 2);
		this.Key127 = new CompositeKey(44540206, 11);
		// This line passes 12 as the second argument, one of the few values larger than 11.
		this.Key087 = new CompositeKey(1796477049, 12);
		this.Key056 = new CompositeKey(-2111899633, 11);
		this.Key048 = new CompositeKey(-264412271, 11);
		this.Key086 = new CompositeKey(-253031389, 1);
		this.Key074 = new CompositeKey(498252851, 2);
		this.Key121 = new CompositeKey(696753751, 11);
		this.Key093 = new CompositeKey(1614130067, 11);
		this.Key136 = new CompositeKey(-150576466, 11);
		this.Key054 = new CompositeKey(947806678, 2);
		this.Key033 = new CompositeKey(1430360939, 12);
		this.Key008 = new CompositeKey(1152743896, 11);
		this.Key104 = new CompositeKey(-911666, 11);
		this.Key023 = new CompositeKey(824471047, 11);
		this.Key079 = new CompositeKey(1703131406, 11);
		this.Key016 = new CompositeKey(-1319075238, 3);
		this.Key114 = new CompositeKey(440825093, 11);
		this.Key153 = new CompositeKey(1334043794, 2);
		this.Key102 = new CompositeKey(960097750, 11);
		this.Key077 = new CompositeKey(-191765757, 11);
		this.Key204 = new CompositeKey(808844530, 2);
		this.Key175 = new CompositeKey(-1141340499, 11);
		this.Key112 = new CompositeKey(1151178689, 3);
		this.Key004 = new CompositeKey(1188357914, 11);
		this.Key070 = new CompositeKey(910429802, 11);
		this.Key123 = new CompositeKey(898172260, 11);
		this.Key042 = new CompositeKey(-867412828, 11);
		this.Key094 = new CompositeKey(-316288105, 11);
		this.Key067 = new CompositeKey(560715996, 11);
		this.Key146 = new CompositeKey(-2007078549, 1);
		this.Key207 = new CompositeKey(778420269, 11);
		this.Key166 = new CompositeKey(-594772770, 2);
		this.Key052 = new CompositeKey(346728344, 1);
		this.Key120 = new CompositeKey(766177511, 11);
		this.Key097 = new CompositeKey(2147145797, 2);
		this.Key188 = new CompositeKey(-1843385892, 11);
		this.Key129 = new CompositeKey(1612165946, 2);
		this.Key109 = new CompositeKey(-2109885697, 11);
		this.Key192 = new CompositeKey(-1305254970, 11);
		this.Key105 = new CompositeKey(2033230107, 11);
		this.Key028 = new CompositeKey(-2026495931, 11);
		this.Key149 = new CompositeKey(-2010090968, 11);
		this.Key039 = new CompositeKey(-1188195591, 11);
		this.Key030 = new CompositeKey(-730163992, 1);
		this.Key081 = new CompositeKey(1862236565, 11);
		this.Key177 = new CompositeKey(-2022057127, 11);
		this.Key075 = new CompositeKey(-826549379, 2);
		this.Key163 = new CompositeKey(968192654, 11);
		this.Key101 = new CompositeKey(-1489030988, 2);
		this.Key021 = new CompositeKey(-726518125, 2);
		this.Key214 = new CompositeKey(1876039442, 11);
		this.Key051 = new CompositeKey(1352787116, 11);
		this.Key060 = new CompositeKey(1187863292, 11);
		this.Key197 = new CompositeKey(-758500744, 11);
		this.Key201 = new CompositeKey(1636621596, 12);
		this.Key202 = new CompositeKey(-1727541027, 11);
		this.Key014 = new CompositeKey(-1853030887, 11);
		this.Key055 = new CompositeKey(2029549321, 11);
		this.Key119 = new CompositeKey(967816288, 2);
		this.Key005 = new CompositeKey(1345403763, 11);
		this.Key029 = new CompositeKey(60750370, 11);
		this.Key024 = new CompositeKey(-1692498770, 11);
		this.Key098 = new CompositeKey(1733865821, 11);
		this.Key184 = new CompositeKey(-723492205, 11);
		this.Key013 = new CompositeKey(-126196186, 11);
		this.Key131 = new CompositeKey(-1584187308, 11);
		this.Key209 = new CompositeKey(-1018587790, 1);
		this.Key050 = new CompositeKey(-648474739, 2);
		this.Key182 = new CompositeKey(1867561356, 11);
		this.Key088 = new CompositeKey(1437770149, 11);
		this.Key171 = new CompositeKey(1722327555, 11);
		this.Key174 = new CompositeKey(103513445, 11);
		this.Key183 = new CompositeKey(-868938251, 11);
		this.Key040 = new CompositeKey(-1040211345, 12);
		this.Key096 = new CompositeKey(1948549874, 11);
		this.Key099 = new CompositeKey(-839654811, 11);
		this.Key125 = new CompositeKey(1619359098, 11);
		this.Key069 = new CompositeKey(-1004193253, 2);
		this.Key213 = new CompositeKey(921141401, 2);
		this.Key124 = new CompositeKey(2133473311, 11);
		this.Key057 = new CompositeKey(-990589730, 11);
		// This line passes 0 as the second argument, the smallest value used in this constructor.
		this.Key176 = new CompositeKey(-1343117833, 0);
		this.Key037 = new CompositeKey(375142811, 1);
		this.Key135 = new CompositeKey(1450141853, 1);
		this.Key165 = new CompositeKey(2001959203, 11);
		this.Key092 = new CompositeKey(1707264635, 8);
		this.Key142 = new CompositeKey(1553020761, 2);
		this.Key138 = new CompositeKey(724225294, 11);
		this.Key148 = new CompositeKey(-1061281835, 11);
		this.Key091 = new CompositeKey(-1150748012, 11);
		this.Key110 = new CompositeKey(-272849474, 11);
		this.Key179 = new CompositeKey(-571026875, 11);
		this.Key061 = new CompositeKey(-2059679621, 11);
		this.Key164 = new CompositeKey(-793405256, 11);
		this.Key150 = new CompositeKey(686934873, 11);
		this.Key130 = new CompositeKey(-1640150900, 11);
		this.Key058 = new CompositeKey(-1277301208, 2);
		this.Key141 = new CompositeKey(-971735783, 3);
		this.Key044 = new CompositeKey(-781948980, 11);
		this.Key063 = new CompositeKey(-102930901, 1);
		this.Key113 = new CompositeKey(-512143160, 11);
		this.Key137 = new CompositeKey(-886193686, 3);
		this.Key072 = new CompositeKey(-1657326933, 11);
		this.Key012 = new CompositeKey(-365844639, 11);
		this.Key144 = new CompositeKey(390702968, 11);
		this.Key190 = new CompositeKey(-765312907, 11);
		this.Key011 = new CompositeKey(852989831, 11);
		this.Key111 = new CompositeKey(-452201167, 11);
		this.Key078 = new CompositeKey(-1161054885, 11);
		this.Key215 = new CompositeKey(-903902392, 11);
		this.Key122 = new CompositeKey(1465086556, 2);
		this.Key001 = new CompositeKey(2027818259, 11);
		this.Key210 = new CompositeKey(-1809245335, 3);
		this.Key140 = new CompositeKey(-1852328348, 2);
		this.Key189 = new CompositeKey(-785694544, 12);
		this.Key045 = new CompositeKey(-1527341495, 1);
		this.Key205 = new CompositeKey(1495467758, 2);
		this.Key196 = new CompositeKey(1426070677, 11);
		this.Key043 = new CompositeKey(-401946129, 11);
		this.Key090 = new CompositeKey(-631999264, 11);
		this.Key062 = new CompositeKey(1991678428, 1);
		this.Key059 = new CompositeKey(1150825836, 11);
		this.Key191 = new CompositeKey(687525787, 11);
		this.Key026 = new CompositeKey(122145033, 11);
		// The first arguments are 32-bit signed literals and may be negative. This one is small
		// and positive, but it is stored the same way.
		this.Key199 = new CompositeKey(72304, 2);
		this.Key157 = new CompositeKey(-1141949335, 11);
		this.Key212 = new CompositeKey(-225414200, 2);
		this.Key134 = new CompositeKey(1560520473, 11);
		this.Key083 = new CompositeKey(1405421644, 11);
		this.Key167 = new CompositeKey(-1049901502, 2);
		this.Key186 = new CompositeKey(-2017792442, 11);
		this.Key017 = new CompositeKey(-1519617049, 11);
		this.Key025 = new CompositeKey(662176318, 11);
		this.Key193 = new CompositeKey(-1957524877, 11);
		this.Key019 = new CompositeKey(840676551, 11);
		this.Key151 = new CompositeKey(-1841112103, 1);
		this.Key064 = new CompositeKey(575417315, 11);
		this.Key095 = new CompositeKey(-16482454, 0);
		this.Key071 = new CompositeKey(-1597059914, 11);
		this.Key133 = new CompositeKey(-2107345015, 11);
		this.Key015 = new CompositeKey(771503809, 11);
		this.Key084 = new CompositeKey(-522576170, 11);
		this.Key145 = new CompositeKey(1923837993, 2);
		// This line passes 10 as the second argument.
		this.Key003 = new CompositeKey(-860376981, 10);
		this.Key031 = new CompositeKey(-388935866, 2);
		this.Key208 = new CompositeKey(-70112550, 11);
		this.Key152 = new CompositeKey(-1539108047, 11);
		this.Key106 = new CompositeKey(-1508501647, 11);
		this.Key047 = new CompositeKey(923882011, 2);
		this.Key006 = new CompositeKey(1424325180, 11);
		this.Key168 = new CompositeKey(-1658634568, 11);
		this.Key116 = new CompositeKey(-1367350025, 11);
		this.Key053 = new CompositeKey(-1697852625, 11);
		this.Key108 = new CompositeKey(-1980204235, 11);
		this.Key034 = new CompositeKey(818249678, 11);
		this.Key185 = new CompositeKey(2045502955, 11);
		this.Key046 = new CompositeKey(1721985790, 11);
		this.Key126 = new CompositeKey(-74102623, 11);
		this.Key073 = new CompositeKey(2894596, 11);
		this.Key089 = new CompositeKey(1741371498, 11);
		this.Key170 = new CompositeKey(130265231, 2);
		this.Key154 = new CompositeKey(641618140, 11);
		// This line passes 4 as the second argument.
		this.Key020 = new CompositeKey(1657225064, 4);
		this.Key002 = new CompositeKey(230426786, 11);
		this.Key027 = new CompositeKey(871772253, 11);
		this.Key100 = new CompositeKey(1856444917, 6);
		this.Key118 = new CompositeKey(268234166, 11);
		this.Key155 = new CompositeKey(-328741929, 11);
		this.Key159 = new CompositeKey(1528493926, 11);
		this.Key162 = new CompositeKey(1943516780, 11);
		this.Key156 = new CompositeKey(-568624907, 11);
		this.Key010 = new CompositeKey(-1012867753, 11);
		this.Key036 = new CompositeKey(640829155, 2);
		this.Key178 = new CompositeKey(-1979626887, 11);
		this.Key200 = new CompositeKey(-1628367034, 11);
		this.Key009 = new CompositeKey(-952787875, 11);
		this.Key181 = new CompositeKey(1609228576, 11);
		this.Key068 = new CompositeKey(1673009019, 11);
		this.Key158 = new CompositeKey(1425274779, 11);
		this.Key128 = new CompositeKey(2096009283, 11);
		this.Key076 = new CompositeKey(726440172, 11);
		this.Key032 = new CompositeKey(2007823978, 2);
		this.Key187 = new CompositeKey(1874070177, 1);
		this.Key115 = new CompositeKey(-1128570376, 11);
		this.Key065 = new CompositeKey(1539512497, 1);
		this.Key103 = new CompositeKey(1281294920, 11);
		this.Key160 = new CompositeKey(925652720, 11);
		this.Key203 = new CompositeKey(-1794711895, 12);
		this.Key049 = new CompositeKey(510435797, 11);
		this.Key117 = new CompositeKey(1258969882, 11);
		// This line passes 9 as the second argument.
		this.Key173 = new CompositeKey(-1836587469, 9);
		this.Key022 = new CompositeKey(135378564, 11);
		this.Key139 = new CompositeKey(1389730017, 11);
		this.Key018 = new CompositeKey(-1314144769, 11);
		// The constructor ends here without assigning the ready flag.
		this.Key198 = new CompositeKey(-24070913, 11);
	}

	/// <summary>
	/// This is a plain field read with no lock or volatile access.
	/// </summary>
	public bool GetReady()
	{
		return this.ready;
	}

	/// <summary>
	/// The flag is overwritten without any check. Setting the value it already holds changes
	/// nothing, and passing false clears it again.
	/// </summary>
	public void SetReady(bool value)
	{
		this.ready = value;
	}
}
