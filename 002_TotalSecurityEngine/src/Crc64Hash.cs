using System.Security.Cryptography;

/// <summary>
/// Implements a 64-bit CRC hash algorithm for fast checksumming.
/// </summary>
public sealed class Crc64Hash : HashAlgorithm
{
	/// <summary>
	/// Start value restored by Initialize; fixed for the life of the instance.
	/// </summary>
	private ulong crcSeed;
	/// <summary>
	/// Running checksum; every HashCore call folds its bytes into it, so it carries state between
	/// calls until Initialize resets it.
	/// </summary>
	private ulong crcValue;

	#region " Constructors "
	/// <summary>
	/// Creates an instance of the cyclic redundancy checksum with the
	/// standard seed.
	/// </summary>
	public Crc64Hash()
	{ 
		// Seed zero is the start value, so an empty input hashes to 0 and no final XOR is applied
		// anywhere in this class.
		crcSeed = 0;
		Initialize(); 
	}

	/// <summary>
	/// Creates an instance of the cyclic redundancy checksum with the
	/// specified seed.
	/// </summary>
	/// <param name="seed">The 64-bit unsigned integer seed.</param>
	public Crc64Hash(ulong seed)
	{
		// The seed is kept apart from the running value so that Initialize can restart from it;
		// pass a previous result as the seed to continue a checksum over later data.
		crcSeed = seed;
		Initialize(); 
	}
	#endregion

	// Lookup table uses precomputed values for speed vs. calculating
	// values on the fly.
	private static readonly ulong[] Table = 
	{
		0ul, 121597189939003392ul, 243194379878006784ul, 202661983231672320ul,
		486388759756013568ul, 535928355657089024ul, 405323966463344640ul, 292733975779082240ul,
		972777519512027136ul, 878201927337246720ul, 1071856711314178048ul, 1103381908705771520ul,
		810647932926689280ul, 788129934789836800ul, 585467951558164480ul, 689050742987685888ul,
		1945555039024054272ul, 1923037040887201792ul, 1756403854674493440ul, 1859986646104014848ul,
		2143713422628356096ul, 2049137830453575680ul, 2206763817411543040ul, 2238289014803136512ul,
		1621295865853378560ul, 1670835461754454016ul, 1576259869579673600ul, 1463669878895411200ul,
		1170935903116328960ul, 1292533093055332352ul, 1378101485975371776ul, 1337569089329037312ul,
		3891110078048108544ul, 4012707267987111936ul, 3846074081774403584ul, 3805541685128069120ul,
		3512807709348986880ul, 3562347305250062336ul, 3719973292208029696ul, 3607383301523767296ul,
		4287426845256712192ul, 4192851253081931776ul, 4098275660907151360ul, 4129800858298744832ul,
		4413527634823086080ul, 4391009636686233600ul, 4476578029606273024ul, 4580160821035794432ul,
		3242591731706757120ul, 3220073733569904640ul, 3341670923508908032ul, 3445253714938429440ul,
		3152519739159347200ul, 3057944146984566784ul, 2927339757790822400ul, 2958864955182415872ul,
		2341871806232657920ul, 2391411402133733376ul, 2585066186110664704ul, 2472476195426402304ul,
		2756202971950743552ul, 2877800161889746944ul, 2675138178658074624ul, 2634605782011740160ul,
		7782220156096217088ul, 7903817346035220480ul, 8025414535974223872ul, 7984882139327889408ul,
		7692148163548807168ul, 7741687759449882624ul, 7611083370256138240ul, 7498493379571875840ul,
		7025615418697973760ul, 6931039826523193344ul, 7124694610500124672ul, 7156219807891718144ul,
		7439946584416059392ul, 7417428586279206912ul, 7214766603047534592ul, 7318349394477056000ul,
		8574853690513424384ul, 8552335692376571904ul, 8385702506163863552ul, 8489285297593384960ul,
		8196551321814302720ul, 8101975729639522304ul, 8259601716597489664ul, 8291126913989083136ul,
		8827055269646172160ul, 8876594865547247616ul, 8782019273372467200ul, 8669429282688204800ul,
		8953156059212546048ul, 9074753249151549440ul, 9160321642071588864ul, 9119789245425254400ul,
		6485183463413514240ul, 6606780653352517632ul, 6440147467139809280ul, 6399615070493474816ul,
		6683341847017816064ul, 6732881442918891520ul, 6890507429876858880ul, 6777917439192596480ul,
		6305039478318694400ul, 6210463886143913984ul, 6115888293969133568ul, 6147413491360727040ul,
		5854679515581644800ul, 5832161517444792320ul, 5917729910364831744ul, 6021312701794353152ul,
		4683743612465315840ul, 4661225614328463360ul, 4782822804267466752ul, 4886405595696988160ul,
		5170132372221329408ul, 5075556780046548992ul, 4944952390852804608ul, 4976477588244398080ul,
		5512405943901487104ul, 5561945539802562560ul, 5755600323779493888ul, 5643010333095231488ul,
		5350276357316149248ul, 5471873547255152640ul, 5269211564023480320ul, 5228679167377145856ul,
		15564440312192434176ul, 15686037502131437568ul, 15807634692070440960ul, 15767102295424106496ul,
		16050829071948447744ul, 16100368667849523200ul, 15969764278655778816ul, 15857174287971516416ul,
		15384296327097614336ul, 15289720734922833920ul, 15483375518899765248ul, 15514900716291358720ul,
		15222166740512276480ul, 15199648742375424000ul, 14996986759143751680ul, 15100569550573273088ul,
		14051230837395947520ul, 14028712839259095040ul, 13862079653046386688ul, 13965662444475908096ul,
		14249389221000249344ul, 14154813628825468928ul, 14312439615783436288ul, 14343964813175029760ul,
		14879893168832118784ul, 14929432764733194240ul, 14834857172558413824ul, 14722267181874151424ul,
		14429533206095069184ul, 14551130396034072576ul, 14636698788954112000ul, 14596166392307777536ul,
		17149707381026848768ul, 17271304570965852160ul, 17104671384753143808ul, 17064138988106809344ul,
		16771405012327727104ul, 16820944608228802560ul, 16978570595186769920ul, 16865980604502507520ul,
		16393102643628605440ul, 16298527051453825024ul, 16203951459279044608ul, 16235476656670638080ul,
		16519203433194979328ul, 16496685435058126848ul, 16582253827978166272ul, 16685836619407687680ul,
		17654110539292344320ul, 17631592541155491840ul, 17753189731094495232ul, 17856772522524016640ul,
		17564038546744934400ul, 17469462954570153984ul, 17338858565376409600ul, 17370383762768003072ul,
		17906312118425092096ul, 17955851714326167552ul, 18149506498303098880ul, 18036916507618836480ul,
		18320643284143177728ul, 18442240474082181120ul, 18239578490850508800ul, 18199046094204174336ul,
		12970366926827028480ul, 13091964116766031872ul, 13213561306705035264ul, 13173028910058700800ul,
		12880294934279618560ul, 12929834530180694016ul, 12799230140986949632ul, 12686640150302687232ul,
		13366683694035632128ul, 13272108101860851712ul, 13465762885837783040ul, 13497288083229376512ul,
		13781014859753717760ul, 13758496861616865280ul, 13555834878385192960ul, 13659417669814714368ul,
		12610078956637388800ul, 12587560958500536320ul, 12420927772287827968ul, 12524510563717349376ul,
		12231776587938267136ul, 12137200995763486720ul, 12294826982721454080ul, 12326352180113047552ul,
		11709359031163289600ul, 11758898627064365056ul, 11664323034889584640ul, 11551733044205322240ul,
		11835459820729663488ul, 11957057010668666880ul, 12042625403588706304ul, 12002093006942371840ul,
		9367487224930631680ul, 9489084414869635072ul, 9322451228656926720ul, 9281918832010592256ul,
		9565645608534933504ul, 9615185204436008960ul, 9772811191393976320ul, 9660221200709713920ul,
		10340264744442658816ul, 10245689152267878400ul, 10151113560093097984ul, 10182638757484691456ul,
		9889904781705609216ul, 9867386783568756736ul, 9952955176488796160ul, 10056537967918317568ul,
		11024811887802974208ul, 11002293889666121728ul, 11123891079605125120ul, 11227473871034646528ul,
		11511200647558987776ul, 11416625055384207360ul, 11286020666190462976ul, 11317545863582056448ul,
		10700552714632298496ul, 10750092310533373952ul, 10943747094510305280ul, 10831157103826042880ul,
		10538423128046960640ul, 10660020317985964032ul, 10457358334754291712ul, 10416825938107957248ul
	};

	#region " Public Methods "
	/// <summary>
	/// Initializes the hash algorithm.
	/// </summary>
	public override void Initialize()
	{ 
		// set the initial value to the seed (allows successive hashing of subsequent data)
		crcValue = crcSeed;
	}

	/// <summary>
	/// Incrementally updates the hash value.
	/// </summary>
	/// <param name="array">The array containing the data.</param>
	/// <param name="ibStart">The starting position of the data in the array.</param>
	/// <param name="cbSize">The size of the data within the array.</param>
	protected override void HashCore(byte[] array, int ibStart, int cbSize)
	{
		// perform the hash operation.
		crcValue = ComputeCrc(crcValue, array, ibStart, cbSize);
		// No final transform runs here; the running value is the checksum so far, which is what
		// allows chaining through the seed.
		return;
	}

	/// <summary>
	/// Finalizes the hashing of the data.
	/// </summary>
	/// <returns></returns>
	protected override byte[] HashFinal()
	{
		// Big-endian output: a checksum of 0x0102030405060708 becomes bytes 01 02 03 04 05 06 07
		// 08, and any caller comparing bytes must expect that order.
		byte[] hashBytes = ToBytes(crcValue); 
		// Stored in HashValue so the base class Hash property returns the same bytes as
		// ComputeHash.
		HashValue = hashBytes;
		
		return hashBytes;
	}

	/// <summary>
	/// Returns the hash size in bits (64 bits = 8 bytes).
	/// </summary>
	public override int HashSize
	{ 
		// Matches the eight bytes that ToBytes produces; the base class uses this size, so
		// changing one without the other breaks callers.
		get { return (64); } 
	}
	#endregion
	#region " Public Static Methods "

	/// <summary>
	/// Calculates the checksum hash for the entire array.
	/// </summary>
	/// <param name="seed">The seed value.</param>
	/// <param name="array">The bytes to hash.</param>
	/// <returns>The 64-bit hash value.</returns>
	public static ulong ComputeCrc(ulong seed, byte[] array)
	{
		// return the hash
		return (ComputeCrc(seed, array, 0, array.Length));
	}

	/// <summary>
	/// Calculates the checksum hash for the data specified within the array beginning
	/// at ibStart and extending for cbSize bytes.
	/// </summary>
	/// <param name="seed">The seed value.</param>
	/// <param name="array">The array containing the data.</param>
	/// <param name="ibStart">The start offset in the array.</param>
	/// <param name="cbSize">The number of bytes to hash.</param>
	/// <returns>A 64-bit hash value.</returns>
	private static ulong ComputeCrc(ulong seed, byte[] array, int ibStart, int cbSize)
	{
		// set the initial hash value to the seed 
		ulong hash = seed;

		// loop through each byte in the array
		for (int index = ibStart; index < ibStart + cbSize; index++) 
		{
			// caclculate the updated hash
			hash = (hash >> 8) ^ (Table[(array[index] ^ hash) & 0xff]);
		}

		// return the hash
		return (hash);
	}
	#endregion

	#region " Private Functions "
	/// <summary>
	/// Converts the current hash value into a byte array.
	/// </summary>
	/// <param name="hash">The hash value as an unsigned 64-bit integer.</param>
	/// <returns>The byte array representation of the hash value.</returns>
	private byte[] ToBytes(ulong hash)
	{
		// generate the byte array conversion of hash value
		byte[] bytes = new byte[8];
		// Most significant byte first; the remaining lines step down eight bits at a time to the
		// lowest byte in index 7.
		bytes[0] = (byte)((hash >> 56) & 0xff);
		bytes[1] = (byte)((hash >> 48) & 0xff);
		bytes[2] = (byte)((hash >> 40) & 0xff);
		bytes[3] = (byte)((hash >> 32) & 0xff);
		bytes[4] = (byte)((hash >> 24) & 0xff);
		bytes[5] = (byte)((hash >> 16) & 0xff);
		bytes[6] = (byte)((hash >> 8) & 0xff);
		bytes[7] = (byte)((hash & 0xff));
		
        // A new array every call, so callers may keep or change it without affecting the instance.
        return (bytes);
    }
	#endregion
} // Crc64
