using Dralerex.Prescribe.Models.Attributes;

namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
	public enum UnitOfMeasure
	{
		/// <summary>Bag</summary>
		/// <remarks>A large paper, plastic, or fabric container that is folded at its open end; FDA Terminology = Bag</remarks>
		[Code("C48474")][Deprecated]
		Bag = 1,

		/// <summary>Bottle</summary>
		/// <remarks>A rigid receptacle, commonly made of glass or plastic, that contains liquid; FDA Terminology = Bottle</remarks>
		[Code("C48477")][Deprecated]
		Bottle = 2,

		/// <summary>Box</summary>
		/// <remarks>A rectangular container typically made from wood, metal, paper, or plastic, commonly with a hinged lid; FDA Terminology = Box</remarks>
		[Code("C48478")][Deprecated]
		Box = 3,

		/// <summary>Capsule</summary>
		/// <remarks>A micro enclosed quantity of a thing (original definition); FDA Terminology = Capsule</remarks>
		[Code("C48480")]
		Capsule = 4,

		/// <summary>Cartridge</summary>
		/// <remarks>A metal or paperboard shell containing a powder charge, projectile and means of ignition; a disposable holder for a filter, hone, or similar element (Merriam-Webster's Medical Dictionary, 2002); FDA Terminology = Cartridge</remarks>
		[Code("C48481")][Deprecated]
		Cartridge = 5,

		/// <summary>Container</summary>
		/// <remarks>Something capable of holding or storing another thing; FDA Terminology = Container</remarks>
		[Code("C48484")][Deprecated]
		Container = 6,

		/// <summary>Metric Drop</summary>
		/// <remarks>In recommendations made by the International System of Units (SI), the preferred spelling of this unit is milliliter, which has the unit abbreviation “mL”; FDA Terminology = Metric Drop</remarks>
		[Description("Metric Drop")][Code("C48491")][Deprecated]
		MetricDrop = 7,

		/// <summary>Gram</summary>
		/// <remarks>The base metric unit of mass, equal to 15.432358 grains or 0.03527396 ounce, avoirdupois. It was originally defined (1795) as the mass of exactly 1 cubic centimeter of pure water at 0°C (32°F); FDA Terminology = Gram</remarks>
		[Code("C48155")]
		Gram = 8,

		/// <summary>Inhaler</summary>
		/// <remarks>An instrument used to introduce medicine directly into the respiratory tract by inhalation; FDA Terminology = Inhaler</remarks>
		[Code("C62275")][Deprecated]
		Inhaler = 9,

		/// <summary>Kit</summary>
		/// <remarks>A set of equipment, perhaps in a container, used together consistently for a common purpose; FDA Terminology = Kit</remarks>
		[Code("C48504")]
		Kit = 10,

		/// <summary>Liter</summary>
		/// <remarks>In recommendations made by the International System of Units (SI), the preferred spelling of this unit is “liter,” which is also the U.S. conventional spelling; FDA Terminology = Liter</remarks>
		[Code("C48505")][Deprecated]
		Liter = 11,

		/// <summary>Lozenge</summary>
		/// <remarks>A medication in the form of small solid particles or a soft mass that contains one or more medicines for slow dispersion in the mouth; FDA Terminology = Lozenge</remarks>
		[Code("C48506")]
		Lozenge = 12,

		/// <summary>Milligram</summary>
		/// <remarks>Base unit: gram (abbreviated g). Mass: A unit of mass in the International System of Units (SI). The preferred abbreviation is mg. The following abbreviations are not acceptable: mfg, mcg, ug (or u mm g).  One milligram is equal to 1/1000 of a gram; FDA Terminology = Milligram</remarks>
		[Code("C28253")][Deprecated]
		Milligram = 13,

		/// <summary>Milliliter</summary>
		/// <remarks>Base unit: liter (abbreviated L). Volume: A unit of volume in the International System of Units (SI). The approved abbreviations are mL and ml. mL is recommended; FDA Terminology = Milliliter</remarks>
		[Code("C28254")]
		Milliliter = 14,

		/// <summary>Fluid Ounce</summary>
		/// <remarks>A unit of volume in the U.S. conventional system of measurement, equal to 1/128 U.S. gallon; FDA Terminology = Fluid Ounce</remarks>
		[Code("C48494")][Deprecated]
		FluidOunce = 15,

		/// <summary>Package</summary>
		/// <remarks>A discrete quantity of a specific product or service packed for delivery or individual sale or rent; FDA Terminology = Package</remarks>
		[Code("C48520")][Deprecated]
		Package = 16,

		/// <summary>Packet</summary>
		/// <remarks>A small package, bundle, or packaged arrangement of things; FDA Terminology = Packet</remarks>
		[Code("C48521")]
		Packet = 17,

		/// <summary>Pint</summary>
		/// <remarks>A unit of volume in the U.S. conventional system of measurement, equal to 1/2 U.S. quart or 16 U.S. fluid ounces; FDA Terminology = Pint</remarks>
		[Code("C48529")][Deprecated]
		Pint = 18,

		/// <summary>Suppository</summary>
		/// <remarks>A medicinal agent molded into a conical shape of bullet or pencil tip size intended for insertion into the rectum; FDA Terminology = Suppository</remarks>
		[Code("C48539")]
		Suppository = 19,

		/// <summary>Syringe</summary>
		/// <remarks>An instrument with a means of creating pressure, usually a piston, at one end and a means of applying the pressure at the other that is used to inject or withdraw fluids; FDA Terminology = Syringe</remarks>
		[Code("C48540")][Deprecated]
		Syringe = 20,

		/// <summary>Tablespoon</summary>
		/// <remarks>A unit of volume in the U.S. conventional system of measurement, equal to 4 fluid drams, 1/2 U.S. fluid ounce, or 3 U.S. teaspoons; FDA Terminology = Tablespoon</remarks>
		[Code("C48541")][Deprecated]
		Tablespoon = 21,

		/// <summary>Tablet</summary>
		/// <remarks>A solid dosage form containing medicinal substances with or without suitable diluents; FDA Terminology = Tablet</remarks>
		[Code("C48542")]
		Tablet = 22,

		/// <summary>Teaspoon</summary>
		/// <remarks>A unit of volume in the U.S. conventional system of measurement, equal to 1/6 U.S. fluid ounce; FDA Terminology = Teaspoon</remarks>
		[Code("C48544")][Deprecated]
		Teaspoon = 23,

		/// <summary>Tube</summary>
		/// <remarks>A hollow, cylindrical device, usually of metal or plastic, that can store and protect the contents until the device is used; FDA Terminology = Tube</remarks>
		[Code("C48549")][Deprecated]
		Tube = 24,

		/// <summary>Vial</summary>
		/// <remarks>A small bottle with a narrowed shape that has a limited contents volume for use on one or a few occasions; FDA Terminology = Vial</remarks>
		[Code("C48551")][Deprecated]
		Vial = 25,

		/// <summary>Each</summary>
		/// <remarks>One item, e.g. Toothpick case of 100, each; FDA Terminology = Each</remarks>
		[Code("C64933")]
		Each = 26,

		/// <summary>Gum</summary>
		/// <remarks>An item which is a combination of gum base, flavors, syrups, colors, sugars, etc. that form a mass to be masticated in oral cavity of mammal. This mass is mainly indigestible, yet it is safe to swallow.</remarks>
		[Code("C69124")]
		Gum = 27,

		/// <summary>Unspecified</summary>
		/// <remarks>Not specified; FDA Terminology = Unspecified</remarks>
		[Code("C38046")]
		Unspecified = 28,

		/// <summary>Ampule</summary>
		/// <remarks>A small plastic or glass container with a narrow neck that is sealed by fusion and typically contains a single dose of a drug; FDA Terminology = Ampule</remarks>
		[Code("C48473")][Deprecated]
		Ampule = 29,

		/// <summary>Applicator</summary>
		/// <remarks>An object used to apply a product; FDA Terminology = Applicator</remarks>
		[Code("C62412")]
		Applicator = 30,

		/// <summary>Applicatorful</summary>
		/// <remarks>The volume capacity of an Applicator; FDA Terminology = Applicatorful</remarks>
		[Code("C78783")][Deprecated]
		Applicatorful = 31,

		/// <summary>Bar</summary>
		/// <remarks>A solid block, strip, cake, or piece; FDA Terminology = Bar</remarks>
		[Code("C48475")][Deprecated]
		Bar = 32,

		/// <summary>Bead</summary>
		/// <remarks>A small spherical, cylindrical, or disc-shaped object; FDA Terminology = Bead</remarks>
		[Code("C53495")][Deprecated]
		Bead = 33,

		/// <summary>Blister</summary>
		/// <remarks>A bubble-like raised and fluid-filled part, as in a skin; FDA Terminology = Blister</remarks>
		[Code("C54564")]
		Blister = 34,

		/// <summary>Block</summary>
		/// <remarks>A solid block, strip, cake, or piece; FDA Terminology = Block</remarks>
		[Code("C53498")][Deprecated]
		Block = 35,

		/// <summary>Bolus</summary>
		/// <remarks>A dose of medication given to a patient for rapid absorption, usually given intravenously, approximating the desired blood level; FDA Terminology = Bolus</remarks>
		[Code("C48476")][Deprecated]
		Bolus = 36,

		/// <summary>Can</summary>
		/// <remarks>A small container, often metal or sometimes plastic, used for containing slightly bigger than average; FDA Terminology = Can</remarks>
		[Code("C48479")][Deprecated]
		Can = 37,

		/// <summary>Canister</summary>
		/// <remarks>A box-like case, typically of six rectangular cross-section (compare to cylinder); FDA Terminology = Canister</remarks>
		[Code("C62413")][Deprecated]
		Canister = 38,

		/// <summary>Caplet</summary>
		/// <remarks>A tablet in the form of an enclosed small oval capsule; FDA Terminology = Caplet</remarks>
		[Code("C64696")]
		Caplet = 39,

		/// <summary>Carton</summary>
		/// <remarks>A small cardboard container in which things are packaged; FDA Terminology = Carton</remarks>
		[Code("C54702")][Deprecated]
		Carton = 40,

		/// <summary>Cassette</summary>
		/// <remarks>A magazine or case containing a filter or reel of paper; FDA Terminology = Cassette</remarks>
		[Code("C69093")][Deprecated]
		Cassette = 41,

		/// <summary>Case</summary>
		/// <remarks>A container; FDA Terminology = Case</remarks>
		[Code("C62414")][Deprecated]
		Case = 42,

		/// <summary>Cylinder</summary>
		/// <remarks>A solid or hollow, usually long, and circular body; FDA Terminology = Cylinder</remarks>
		[Code("C48489")][Deprecated]
		Cylinder = 43,

		/// <summary>Disk</summary>
		/// <remarks>An object which is circular in shape and has a large cross sectional area and a very small thickness; FDA Terminology = Disk</remarks>
		[Code("C48490")][Deprecated]
		Disk = 44,

		/// <summary>Dose Pack</summary>
		/// <remarks>Item is a container containing product that has been packaged into specific dosages to facilitate dispensing; FDA Terminology = Dose Pack</remarks>
		[Description("Dose Pack")][Code("C62417")][Deprecated]
		DosePack = 45,

		/// <summary>Dual Pack</summary>
		/// <remarks>Item is a container consisting of two unique containers packaged together; FDA Terminology = Dual Pack</remarks>
		[Description("Dual Pack")][Code("C96265")][Deprecated]
		DualPack = 46,

		/// <summary>Film</summary>
		/// <remarks>A thin layer covering the surface of an object; FDA Terminology = Film</remarks>
		[Code("C53499")]
		Film = 47,

		/// <summary>Gallon</summary>
		/// <remarks>A unit of volume in the U.S. conventional system of measurement, equal to 4 U.S. quarts or 128 U.S. fluid ounces; FDA Terminology = Gallon</remarks>
		[Code("C48580")][Deprecated]
		Gallon = 48,

		/// <summary>Implant</summary>
		/// <remarks>An object that is placed in the body in order to support a function; FDA Terminology = Implant</remarks>
		[Code("C48499")]
		Implant = 49,

		/// <summary>Inhalation</summary>
		/// <remarks>A measure of a breath that is inhaled; FDA Terminology = Inhalation</remarks>
		[Code("C48501")][Deprecated]
		Inhalation = 50,

		/// <summary>Inhaler Refill</summary>
		/// <remarks>A portion of Inhaler that is combine with other items to build a package; FDA Terminology = Inhaler Refill</remarks>
		[Code("C62418")][Deprecated]
		InhalerRefill = 51,

		/// <summary>Insert</summary>
		/// <remarks>A device which, as part of a larger product, may be used for a specialized scientific or domestic purpose, such as scrubbing a sponge; FDA Terminology = Insert</remarks>
		[Code("C62276")]
		Insert = 52,

		/// <summary>Intravenous Bag</summary>
		/// <remarks>A type of bag used for an intravenous infusion; FDA Terminology = Intravenous Bag</remarks>
		[Description("Intravenous Bag")][Code("C67283")][Deprecated]
		IntravenousBag = 53,

		/// <summary>Kilogram</summary>
		/// <remarks>A SI base unit of mass; FDA Terminology = Kilogram</remarks>
		[Code("C28252")][Deprecated]
		Kilogram = 54,

		/// <summary>Wafer</summary>
		/// <remarks>A small disk or slice of a substance; FDA Terminology = Wafer</remarks>
		[Code("C48552")]
		Wafer = 55,

		/// <summary>Millimeter</summary>
		/// <remarks>Base unit: meter (abbreviated m). Length: A unit of length in the International System of Units (SI); FDA Terminology = Millimeter</remarks>
		[Code("C28251")][Deprecated]
		Millimeter = 56,

		/// <summary>Nebule</summary>
		/// <remarks>A single dose of a drug intended to be dispersed into a nebulizer; FDA Terminology = Nebule</remarks>
		[Code("C71204")][Deprecated]
		Nebule = 57,

		/// <summary>Needle Free Injection</summary>
		/// <remarks>Needle Free Injection; FDA Terminology = Needle Free Injection</remarks>
		[Description("Needle Free Injection")][Code("C100052")][Deprecated]
		NeedleFreeInjection = 58,

		/// <summary>Ocular System</summary>
		/// <remarks>A complete device applied to the eye to deliver a drug; FDA Terminology = Ocular System</remarks>
		[Description("Ocular System")][Code("C69086")][Deprecated]
		OcularSystem = 59,

		/// <summary>Ounce</summary>
		/// <remarks>A unit of mass in the U.S. customary system of measurement, equal to 1/16th pound avoirdupois or 437.5 grains; FDA Terminology = Ounce</remarks>
		[Code("C48519")][Deprecated]
		Ounce = 60,

		/// <summary>Troche</summary>
		/// <remarks>A small medicated disk or lozenge designed to be sucked upon rather than swallowed; FDA Terminology = Troche</remarks>
		[Code("C48548")]
		Troche = 61,

		/// <summary>Pad</summary>
		/// <remarks>A piece of soft or absorbent material to prevent fluid leakage; FDA Terminology = Pad</remarks>
		[Code("C65032")]
		Pad = 62,

		/// <summary>Paper</summary>
		/// <remarks>Thin material manufactured in the form of sheets/ rolls used for writing, printing or packing; FDA Terminology = Paper</remarks>
		[Code("C82484")][Deprecated]
		Paper = 63,

		/// <summary>Patch</summary>
		/// <remarks>A piece of material or a device with medicament intended to be applied to a small area of the body; FDA Terminology = Patch</remarks>
		[Code("C48524")]
		Patch = 64,

		/// <summary>Pouch</summary>
		/// <remarks>A small bag or container; FDA Terminology = Pouch</remarks>
		[Code("C48530")][Deprecated]
		Pouch = 65,

		/// <summary>Pound</summary>
		/// <remarks>A unit of mass in the U.S. customary system of measurement, equal to 7000 grains or 16 ounces; FDA Terminology = Pound</remarks>
		[Code("C48531")][Deprecated]
		Pound = 66,

		/// <summary>Puff</summary>
		/// <remarks>A specific measure of a breath taken from an Inhaler; FDA Terminology = Puff</remarks>
		[Code("C65060")][Deprecated]
		Puff = 67,

		/// <summary>Quart</summary>
		/// <remarks>A unit of volume in the U.S. conventional system of measurement, equal to 1/4 U.S. gallon or 2 U.S. pints; FDA Terminology = Quart</remarks>
		[Code("C48534")][Deprecated]
		Quart = 68,

		/// <summary>Ring</summary>
		/// <remarks>A small round flat object with a hole in the middle or an object in the shape of such object; FDA Terminology = Ring</remarks>
		[Code("C62609")]
		Ring = 69,

		/// <summary>Sachet</summary>
		/// <remarks>A little bag or packet; FDA Terminology = Sachet</remarks>
		[Code("C71324")][Deprecated]
		Sachet = 70,

		/// <summary>Scoopful</summary>
		/// <remarks>A portion of material on a scoop; FDA Terminology = Scoopful</remarks>
		[Code("C48536")][Deprecated]
		Scoopful = 71,

		/// <summary>Sponge</summary>
		/// <remarks>A moist, porous substance of natural or synthetic origin; FDA Terminology = Sponge</remarks>
		[Code("C53502")]
		Sponge = 72,

		/// <summary>Spray</summary>
		/// <remarks>A pressurized delivery system for liquid or certain powders; FDA Terminology = Spray</remarks>
		[Code("C48537")][Deprecated]
		Spray = 73,

		/// <summary>Stick</summary>
		/// <remarks>A long, slender piece of solid material; FDA Terminology = Stick</remarks>
		[Code("C53503")]
		Stick = 74,

		/// <summary>Strip</summary>
		/// <remarks>A long, narrow piece of material; FDA Terminology = Strip</remarks>
		[Code("C48538")]
		Strip = 75,

		/// <summary>Swab</summary>
		/// <remarks>An amount of the primary material is held by a suitable instrument such as forceps or applicator; FDA Terminology = Swab</remarks>
		[Code("C53504")]
		Swab = 76,

		/// <summary>Tabminder</summary>
		/// <remarks>Tabminder; FDA Terminology = Tabminder</remarks>
		[Code("C62421")][Deprecated]
		Tabminder = 77,

		/// <summary>Tampon</summary>
		/// <remarks>A plug or pad of absorbent material; FDA Terminology = Tampon</remarks>
		[Code("C48543")][Deprecated]
		Tampon = 78,

		/// <summary>Tray</summary>
		/// <remarks>A small shallow container, typically used to hold or serve food or other items; FDA Terminology = Tray</remarks>
		[Code("C54704")][Deprecated]
		Tray = 79,

		/// <summary>International Unit</summary>
		/// <remarks>A unit of measurement that varies according to the substance involved; FDA Terminology = International Unit</remarks>
		[Description("International Unit")][Code("C48579")][Deprecated]
		InternationalUnit = 80,

		/// <summary>Transdermal</summary>
		/// <remarks>Transdermal; FDA Terminology = Transdermal</remarks>
		[Code("C70626")][Deprecated]
		Transdermal = 81,

		/// <summary>Unit</summary>
		/// <remarks>Unit; FDA Terminology = Unit</remarks>
		[Code("C44278")][Deprecated]
		Unit = 82,

		/// <summary>Lancet</summary>
		/// <remarks>A sharp edge or small disk designed to puncture the skin to collect a blood sample; FDA Terminology = Lancet</remarks>
		[Code("C120263")]
		Lancet = 83,

		/// <summary>Pen Needle</summary>
		/// <remarks>A pen needle is the needle or cannula portion of an insulin pen. It is a double-ended needle that is attached to the pen for self-administration of insulin</remarks>
		[Description("Pen Needle")][Code("C120216")]
		PenNeedle = 84
	}

	public enum StrengthUnitOfMeasure
	{
		/// <summary>Attocurie</summary>
		/// <remarks>An SI prefix that dictates the unit is divided by 1e-18; FDA Terminology = Attocurie</remarks>
		[Code("C70518")]
		Attocurie = 0,

		/// <summary>Becquerel</summary>
		/// <remarks>One becquerel is defined as the activity of a quantity of radioactive material in which one nucleus decays per second; FDA Terminology = Becquerel</remarks>
		[Code("C42562")]
		Becquerel = 1,

		/// <summary>Centicurie</summary>
		/// <remarks>An SI prefix that dictates the unit is divided by 1e-2; FDA Terminology = Centicurie</remarks>
		[Code("C70515")]
		Centicurie = 2,

		/// <summary>Curie</summary>
		/// <remarks>A common unit radioactivity defined as the radioactivity of 1 gram of Radium. One curie is equal to 3.7 × 1010 decays per second.; FDA Terminology = Curie</remarks>
		[Code("C48466")]
		Curie = 3,

		/// <summary>Day</summary>
		/// <remarks>The base SI unit of time based off of the amount of time it takes the Earth to rotate completely; FDA Terminology = Day</remarks>
		[Code("C25301")]
		Day = 4,

		/// <summary>Decicurie</summary>
		/// <remarks>An SI prefix that dictates the unit is divided by 1e-1; FDA Terminology = Decicurie</remarks>
		[Code("C70514")]
		Decicurie = 5,

		/// <summary>Femtocurie</summary>
		/// <remarks>An SI prefix that dictates the unit is divided by 1e-15; FDA Terminology = Femtocurie</remarks>
		[Code("C70517")]
		Femtocurie = 6,

		/// <summary>Gigabecquerel</summary>
		/// <remarks>An SI prefix that dictates the unit is multiplied by 1e9; FDA Terminology = Gigabecquerel</remarks>
		[Code("C70513")]
		Gigabecquerel = 7,

		/// <summary>Gram</summary>
		/// <remarks>The base metric unit of mass, equal to 15.432358 grains or 0.03527396 ounce, avoirdupois. It was originally defined (1795) as the mass of exactly 1 cubic centimeter of pure water at 0°C (32°F); FDA Terminology = Gram</remarks>
		[Code("C48155")]
		Gram = 8,

		/// <summary>International Unit</summary>
		/// <remarks>International Unit of measurement defined by IUPAC; FDA Terminology = International Unit</remarks>
		[Code("C48579")]
		InternationalUnit = 9,

		/// <summary>Kilobecquerel</summary>
		/// <remarks>An SI prefix that dictates the unit is multiplied by 1e3; FDA Terminology = Kilobecquerel</remarks>
		[Code("C70511")]
		Kilobecquerel = 10,

		/// <summary>Kilogram</summary>
		/// <remarks>The base unit of mass in the SI system; FDA Terminology = Kilogram</remarks>
		[Code("C28252")]
		Kilogram = 11,

		/// <summary>Kilogram per Cubic Meter</summary>
		/// <remarks>A unit of volume and mass measurement; FDA Terminology = Kilogram per Cubic Meter</remarks>
		[Code("C42576")]
		KilogramperCubicMeter = 12,

		/// <summary>Liter</summary>
		/// <remarks>The base SI of unit volume; FDA Terminology = Liter</remarks>
		[Code("C48505")]
		Liter = 13,

		/// <summary>Megabecquerel</summary>
		/// <remarks>An SI prefix that dictates the unit is multiplied by 1e6; FDA Terminology = Megabecquerel</remarks>
		[Code("C70512")]
		Megabecquerel = 14,

		/// <summary>Microcurie</summary>
		/// <remarks>An SI prefix that dictates the unit is divided by 1e-6; FDA Terminology = Microcurie</remarks>
		[Code("C48507")]
		Microcurie = 15,

		/// <summary>Microgram</summary>
		/// <remarks>A SI related unit of mass that is equal to one millionth of a gram; FDA Terminology = Microgram</remarks>
		[Code("C48152")]
		Microgram = 16,

		/// <summary>Microgram per 24 hours</summary>
		/// <remarks>A one gram related unit of mass measuring 1E6 per day; FDA Terminology = Microgram per 24 hours</remarks>
		[Code("C71205")]
		MicrogramperDay = 17,

		/// <summary>Microgram Per 15 Milliliters</summary>
		/// <remarks>A one gram related unit of mass divided by 15 liter volume; FDA Terminology = Microgram Per 15 Milliliters</remarks>
		[Code("C91132")]
		MicrogramperFifteenMilliliters = 18,

		/// <summary>Microgram Per Hour</summary>
		/// <remarks>A one gram related unit of mass measuring 1E6 per hour; FDA Terminology = Microgram Per Hour</remarks>
		[Code("C67394")]
		MicrogramperHour = 19,

		/// <summary>Microgram Per Milliliter</summary>
		/// <remarks>A one gram related unit of mass divided by 1/1000 liter volume; FDA Terminology = Microgram Per Milliliter</remarks>
		[Code("C64572")]
		MicrogramperMilliliter = 20,

		/// <summary>Micorgram Per 72 Hours</summary>
		/// <remarks>A one gram related unit of mass measuring 1/72 per hour; FDA Terminology = Micorgram Per 72 Hours</remarks>
		[Code("C91135")]
		MicrogramperThreeDays = 21,

		/// <summary>Millicurie</summary>
		/// <remarks>An SI prefix that dictates the unit is divided by 1e-3; FDA Terminology = Millicurie</remarks>
		[Code("C48511")]
		Millicurie = 22,

		/// <summary>Milliequivalent</summary>
		/// <remarks>A measure of the number of combined moles of ions in solution.; FDA Terminology = Milliequivalent</remarks>
		[Code("C48512")]
		Milliequivalent = 23,

		/// <summary>Milligram</summary>
		[Code("C28253")]
		Milligram = 24,

		/// <summary>Milligram Per Five Milliliters</summary>
		/// <remarks>A gram related unit of mass divided by 5/1000 liters; FDA Terminology = Milligram Per Five Milliliters</remarks>
		[Code("C91131")]
		MilligramperFiveMilliliters = 25,

		/// <summary>Milliliter</summary>
		/// <remarks>The base unit of measurement for volume; FDA Terminology = Milliliter</remarks>
		[Code("C28254")]
		Milliliter = 26,

		/// <summary>Millimole</summary>
		/// <remarks>A multiple of mole meaning one topural of the base unit; FDA Terminology = Millimole</remarks>
		[Code("C48513")]
		Millimole = 27,

		/// <summary>Million Units</summary>
		[Code("C67310")]
		MillionUnits = 28,

		/// <summary>Nanocurie</summary>
		/// <remarks>An SI prefix that dictates the unit is divided by 1e-9; FDA Terminology = Nanocurie</remarks>
		[Code("C67352")]
		Nanocurie = 29,

		/// <summary>Percentage</summary>
		/// <remarks>A unit of measurement representing a split of 1/100th; FDA Terminology = Percentage</remarks>
		[Code("C25613")]
		Percentage = 30,

		/// <summary>Picocurie</summary>
		/// <remarks>An SI prefix that dictates the unit is divided by 1e-12; FDA Terminology = Picocurie</remarks>
		[Code("C70516")]
		Picocurie = 31,

		/// <summary>Unit</summary>
		/// <remarks>Unit; FDA Terminology = Unit</remarks>
		[Code("C44278")]
		Unit = 32,

		/// <summary>Unspecified</summary>
		/// <remarks>Not specified; FDA Terminology = Unspecified</remarks>
		[Code("C38046")]
		Unspecified = 33,

		/// <summary>Yoctocurie</summary>
		/// <remarks>An SI prefix that dictates the unit is divided by 1e-24; FDA Terminology = Yoctocurie</remarks>
		[Code("C70520")]
		Yoctocurie = 34,

		/// <summary>Zeptocurie</summary>
		/// <remarks>An SI prefix that dictates the unit is divided by 1e-21; FDA Terminology = Zeptocurie</remarks>
		[Code("C70519")]
		Zeptocurie = 35
	}
}
