using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// Each weapon whose effect takes its own path in the game's code, through the host from the start. Player 1
/// steers by the race print alone: to the lane of a pickup of the kind it wants, then to the lane of the car it
/// aims at, and uses the weapon when that car is where the weapon reaches it.
public class WeaponJobTests
{
	static readonly string ToEvents = HostRun.Menu("EventsScreen");
	// The event so many places right on the events screen, started, the throttle held from the lights.
	static string Race(int rights, string toEvents = null) => (toEvents ?? ToEvents) + string.Concat(Enumerable.Repeat("press RightArrow\n", rights)) + "frames 5\npress Return\nframes 10\nseconds 2\nhold UpArrow\n";
	const int WeaponsCup = 2, WeaponsDemo = 10;
	// Track positions are parts of the road laid: 700 segments of 3.5.
	const float Road = 2450f;
	static readonly string[] offence = { "missile", "minigun", "bomb" }, defence = { "shield", "ghost" };

	static Player.Racer Me(string view) => Player.Racers(view)[0];
	static bool Holds(string view, string kind) => Regex.IsMatch(Me(view).Flags, @"holds \S*" + kind);
	static int Count(string view, string what) => int.Parse(Regex.Match(view, what + @" (\d+)").Groups[1].Value);

	// Drives through pickups of that kind (or of the kinds through names, a regex) until player 1 holds one (the
	// roulette turns, for Random): it steers to the lane of the nearest ahead and lets the throttle go while that one
	// is near and the car, still fast, not yet in its lane. A weapon held that would keep the kind out is used up
	// first. With aim2, player 2 is steered too.
	static string Take(Player p, string kind, string through = null, Func<string, float> aim2 = null)
	{
		string want = kind.ToLowerInvariant();
		through ??= kind;
		string[] side = offence.Contains(want) ? offence : defence;
		Func<string, float> aim = Player.AimAt(through);
		bool gas = true, firing = false;
		return p.Drive(60f, "P1", aim, v => Holds(v, want) || (want == "random" && Me(v).Flags.Contains(" roulette ")), v =>
		{
			// The minigun fires while the key is held (and the car steers on); a missile or bomb at each press.
			if (firing != (side == offence && want != "minigun" && Holds(v, "minigun")))
			{
				firing = !firing;
				return (firing ? "hold" : "release") + " Space\nframes 1";
			}
			if (want != "random" && side.Any(k => k != want && k != "minigun" && Holds(v, k)))
				return side == offence ? "press Space\nframes 4" : "press Z\nframes 4";
			bool near = Regex.Matches(v, through + @" ahead (\d+\.\d)").Any(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) is > 3f and < 80f);
			if (gas == (near && Math.Abs(Me(v).Lane - aim(v)) > 1.5f && Me(v).Speed > 30f))
			{
				gas = !gas;
				return (gas ? "hold" : "release") + " UpArrow\nframes 6";
			}
			return null;
		}, aim2);
	}

	// The nearest live racer ahead of player 1 (behind, with -1) and how far along the road.
	static (Player.Racer car, float gap) Nearest(string view, int side = 1)
	{
		Player.Racer me = Me(view);
		Player.Racer car = Player.Racers(view).Skip(1).Where(r => !r.Dead && side * (r.Track - me.Track) > 0)
			.OrderBy(r => side * (r.Track - me.Track)).FirstOrDefault();
		return (car, car == null ? float.MaxValue : side * (car.Track - me.Track) * Road);
	}

	// Player 1 keeps to the lane of the nearest car ahead (behind, with side -1) and lets the throttle go while a car
	// comes to be that one (one passes from behind while none is near ahead; the one behind comes within range); it
	// runs use with the car and whether it is within range (not nearer than a quarter of it: a missile starts 10
	// ahead) and in line: player 1's lane, and the lane it heads for there (its drift over the time it takes to get
	// there), within tolerance of the car's.
	static string Hunt(Player p, int side, float range, float tolerance, Func<Player.Racer, bool, string> use, Func<string, bool> done)
	{
		bool gas = true;
		float last = float.NaN;
		return p.Drive(45f, "P1", v =>
		{
			var (car, gap) = Nearest(v, side);
			return ((gap < 3f * range ? car : Nearest(v, -side).car ?? car)?.Lane) ?? 0f;
		}, done, v =>
		{
			Player.Racer me = Me(v);
			var (car, gap) = Nearest(v, side);
			float drift = float.IsNaN(last) ? 0f : (me.Lane - last) / 0.1f;
			last = me.Lane;
			bool wait = side > 0 ? gap > 3f * range && Nearest(v, -1).gap < 200f : gap > range && gap < 300f;
			if (gas == wait)
			{
				gas = !gas;
				return (gas ? "hold" : "release") + " UpArrow\nframes 6";
			}
			return use(car, gap > range / 4f && gap < range && Math.Abs(me.Lane + side * drift * gap / Math.Max(me.Speed, 1f) - car.Lane) < tolerance);
		});
	}

	// A missile fired from behind a car follows the road to it and knocks it up (BlowUp): the car shows hit as the
	// missile is gone.
	[Fact]
	public void AMissileFiredFromBehindKnocksTheCarAheadUp()
	{
		using (Player p = new Player())
		{
			p.Send(Race(WeaponsDemo));
			Take(p, "Missile");
			int flying = 0;
			string view = Hunt(p, 1, 60f, 2f, (car, ready) => ready ? "press Space\nframes 4" : null, v =>
			{
				int now = Count(v, "missiles");
				bool hit = now < flying && Player.Racers(v).Skip(1).Any(r => r.Flags.Contains(" hit"));
				flying = now;
				return hit;
			});

			Assert.Contains(Player.Racers(view).Skip(1), r => r.Flags.Contains(" hit"));
			Assert.DoesNotContain("Exception", p.Log.ToString());
		}
	}

	// Minigun bullets fired at a car close ahead slow it down: within the bullets' first second and a half (before
	// the first would go back to the pool) fewer come into flight in a tenth of a second than the three fired in
	// it, some taken out by the car, as the car loses speed (a hit takes a twentieth of it).
	[Fact]
	public void MinigunBulletsSlowTheCarAhead()
	{
		using (Player p = new Player())
		{
			p.Send(Race(WeaponsCup));
			Take(p, "Minigun");
			Player.Racer shot = null;
			int tenths = 0, flying = 0;
			bool slowed = false;
			Hunt(p, 1, 20f, 2f, (car, ready) =>
			{
				if (shot != null || !ready) return null;
				shot = car;
				return "hold Space\nframes 1";
			}, v =>
			{
				if (shot == null) return false;
				Player.Racer car = Player.Racers(v)[shot.Index];
				int now = Count(v, "bullets");
				slowed = tenths > 0 && now < flying + 3 && car.Speed < 0.97f * shot.Speed;
				flying = now;
				shot = car;
				return slowed || ++tenths > 14;
			});
			// The key still held, the last rounds go: their bullets fly on and go back to the pool.
			string spent = p.Drive(5f, "P1", done: v => !Holds(v, "minigun") && Count(v, "bullets") == 0);

			Assert.True(slowed);
			Assert.Equal(0, Count(spent, "bullets"));
			Assert.DoesNotContain("Exception", p.Log.ToString());
		}
	}

	// A bomb dropped in front of a following car spins it out. Player 1 drives through random pickups until one
	// grants bombs (the AI cars that would follow it are mostly gone by then); the follower is player 2 (a pad), kept
	// in player 1's lane and from 10 to 40 behind it.
	[Fact]
	public void ABombDroppedSpinsOutAFollowingCar()
	{
		using (Player p = new Player())
		{
			p.Send(Race(WeaponsDemo, ToEvents.Replace("press Space\npress Return\n", "press Space\npad 1 Action1\npad 1 Action4\npress Return\n") + "press Return\nframes 5\n")
				+ "pad 1 hold RightTrigger\n");
			Func<string, float> follow = v => Me(v).Lane;
			Take(p, "Bomb", "Random", follow);
			bool gas = true;
			string view = p.Drive(30f, "P1", null, v => Player.Racers(v)[1].Flags.Contains(" spun out"), v =>
			{
				Player.Racer me = Me(v), follower = Player.Racers(v)[1];
				float gap = (me.Track - follower.Track) * Road;
				if (gas != gap > 10f)
				{
					gas = !gas;
					return "pad 1 " + (gas ? "hold" : "release") + " RightTrigger\nframes 6";
				}
				return Holds(v, "bomb") && gap < 40f && Math.Abs(follower.Lane - me.Lane) < 1.5f ? "press Space\nframes 4" : null;
			}, follow);

			Assert.Contains(" spun out", Player.Racers(view)[1].Flags);
			Assert.DoesNotContain(" spun out", Me(view).Flags);
			Assert.DoesNotContain("Exception", p.Log.ToString());
		}
	}

	// Player 1's shield knocks up a car it touches (BlowUp on the collision).
	[Fact]
	public void TheShieldKnocksUpACarItTouches()
	{
		using (Player p = new Player())
		{
			p.Send(Race(WeaponsDemo));
			Take(p, "Shield");
			Player.Racer close = null;
			string view = p.Drive(30f, "P1", v => Closest(v).Lane, v =>
			{
				bool hit = Me(v).Flags.Contains(" shielded") && close != null && Player.Racers(v)[close.Index].Flags.Contains(" hit");
				close = Math.Abs(Closest(v).Track - Me(v).Track) * Road < 6f ? Closest(v) : null;
				return hit;
			}, v => Holds(v, "shield") && Math.Abs(Closest(v).Track - Me(v).Track) * Road < 20f ? "press Z\nframes 4" : null);

			Assert.Contains(" shielded", Me(view).Flags);
			Assert.Contains(Player.Racers(view).Skip(1), r => r.Flags.Contains(" hit"));
			Assert.DoesNotContain("Exception", p.Log.ToString());
		}
	}

	static Player.Racer Closest(string view) => Player.Racers(view).Skip(1).Where(r => !r.Dead).OrderBy(r => Math.Abs(r.Track - Me(view).Track)).First();

	// A random pickup turns its roulette over the pickup icons and grants the one it stops on, which works
	// as that weapon does: a missile or bullets fly, the bombs are dropped, the shield or the ghost comes on.
	[Fact]
	public void ARandomPickupTurnsAndGrantsAWeaponThatWorks()
	{
		using (Player p = new Player())
		{
			p.Send(Race(WeaponsDemo));
			string turning = Take(p, "Random");
			string shown = null;
			// Meanwhile it keeps to a lane with no random pickup in the next 150 units (another would turn it again).
			string granted = p.Drive(10f, "P1", v => new[] { 0f, 6.4f, -6.4f }.FirstOrDefault(lane => !Regex.Matches(v, @"Random ahead (\d+\.\d) lane (-?\d+\.\d)")
				.Any(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) < 150f && Math.Abs(float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) - lane) < 3f)), v =>
			{
				Match icon = Regex.Match(Me(v).Flags, @" roulette (\w+)");
				shown = icon.Success ? icon.Groups[1].Value : shown;
				return !icon.Success;
			});
			var (keys, works) = new System.Collections.Generic.Dictionary<string, (string, Func<string, bool>)>
			{
				["missile"] = ("press Space\nframes 10", v => Count(v, "missiles") > 0),
				["minigun"] = ("hold Space\nframes 10\nrelease Space", v => Count(v, "bullets") > 0),
				["bomb"] = ("press Space\nframes 2\npress Space\nframes 2\npress Space\nframes 4", v => !Holds(v, "bomb")),
				["shield"] = ("press Z\nframes 10", v => Me(v).Flags.Contains(" shielded")),
				["ghost"] = ("press Z\nframes 10", v => Me(v).Flags.Contains(" ghosted")),
			}[shown];
			string used = p.Send(keys + "\nrace");

			Assert.Contains(" roulette ", Me(turning).Flags);
			Assert.True(Holds(granted, shown), granted);
			Assert.True(works(used), used);
			Assert.DoesNotContain("Exception", p.Log.ToString());
		}
	}

	// The random pickup rolled again within the two seconds between a spin's end and its grant: the pickup granted is
	// the one that spin stopped on, and the new spin's icon stays up.
	[Fact]
	public void ARollWhileAGrantIsDueGrantsTheIconShownAndKeepsTheNewSpin()
	{
		EngineHost.Reset();
		string[] kinds = { "missile", "minigun", "shield", "ghost", "bomb" };
		Main.mGlobal = B.Go("Global", null, false).AddComponent<mbGlobal>();
		mbRacer car = B.Go("Car", null, false).AddComponent<mbRacer>();
		foreach (string kind in kinds)
			foreach (string side in new[] { "front", "back" })
				B.Set(car, "references.iconRefs." + side + "Icons." + kind + "Icon", B.Go(kind, null, false));
		Main.gPlayerInfo = new[] { new PlayerInfo { raceCar = car } };
		Main.gNumHumans = 1;
		mbRandomPickup roulette = B.Add<mbRandomPickup>("Roulette");
		foreach (string kind in kinds)
			B.Set(roulette, "images." + kind + "Image", new Sprite { name = kind });
		UnityEngine.UI.Image icon = B.Image("Icon", roulette.transform, false);
		B.Set(roulette, "iconRefs.p1Single", icon);
		EngineHost.Frame();

		roulette.Trigger(0);
		while (B.Get<bool[]>(roulette, "go")[0])
			EngineHost.Frame();
		string shown = icon.sprite.name;
		for (int frame = 0; frame < 150; frame++)
		{
			if (frame == 30)
				roulette.Trigger(0);
			EngineHost.Frame();
		}
		Main.gPlayerInfo = null;
		Main.gNumHumans = 0;

		Assert.True(B.Get<GameObject>(car, "references.iconRefs.frontIcons." + shown + "Icon").activeSelf, shown);
		Assert.True(icon.gameObject.activeSelf);
	}
}
