namespace FenviRex
{
    using System;

    /// <summary>
    /// Moves the flight through its phases, in the FlightPhase order, from the positions the
    /// simulator reports, and records the taxi, takeoff, landing, gate and shutdown data on the way.
    /// </summary>
    public static class PhaseChange
    {
        /// <summary>
        /// Ground speed in knots above which the aircraft counts as moving on the ground.
        /// </summary>
        private const int TAXI_SPEED = 5;

        /// <summary>
        /// Ground speed in knots below which the landing rollout has ended.
        /// </summary>
        private const int ROLLOUT_SPEED = 35;

        /// <summary>
        /// Height above the ground in feet where the takeoff ends and the flight is en route.
        /// </summary>
        private const int TAKEOFF_AGL = 1000;

        /// <summary>
        /// The last position seen in the air, for the touchdown rate.
        /// </summary>
        private static PositionData _lastAirborne;

        /// <summary>
        /// Checks a position against the current flight phase and moves Main.info to the next
        /// phase when its rule is met. The caller does not call this while paused or slewing.
        /// </summary>
        /// <param name="pos">the current position</param>
        /// <returns>TRUE if the phase changed</returns>
        public static bool PhaseChanged(PositionData pos)
        {
            FlightData info = Main.info;
            if ((pos == null) || (info == null) || !info.InFlight)
                return false;

            FlightPhase phase = info.CurrentPhase;
            bool moving = !pos.Parked && (Math.Abs((int)pos.Groundspeed) > TAXI_SPEED);
            switch (phase)
            {
                case FlightPhase.Idle:
                case FlightPhase.PREFLT:
                    if (!pos.OnGround)
                    {
                        RecordTaxiOut(info, pos);
                        RecordTakeoff(info, pos);
                        phase = FlightPhase.Takeoff;
                    }
                    else if (pos.Pushback)
                    {
                        RecordTaxiOut(info, pos);
                        phase = FlightPhase.Pushback;
                    }
                    else if (moving)
                    {
                        RecordTaxiOut(info, pos);
                        phase = FlightPhase.Taxiing;
                    }
                    break;

                case FlightPhase.Pushback:
                    if (!pos.OnGround)
                    {
                        RecordTakeoff(info, pos);
                        phase = FlightPhase.Takeoff;
                    }
                    else if (!pos.Pushback && moving)
                        phase = FlightPhase.Taxiing;
                    break;

                case FlightPhase.Taxiing:
                    if (!pos.OnGround)
                    {
                        RecordTakeoff(info, pos);
                        phase = FlightPhase.Takeoff;
                    }
                    break;

                case FlightPhase.Takeoff:
                    if (pos.OnGround)
                    {
                        RecordLanding(info, pos);
                        phase = FlightPhase.Landed;
                    }
                    else if (pos.AltitudeAGL >= TAKEOFF_AGL)
                        phase = FlightPhase.Enroute;
                    break;

                case FlightPhase.Enroute:
                    if (pos.OnGround)
                    {
                        RecordLanding(info, pos);
                        phase = FlightPhase.Landed;
                    }
                    break;

                case FlightPhase.Landed:
                    // A touch and go or a go-around takes the flight back into the air.
                    if (!pos.OnGround)
                        phase = FlightPhase.Enroute;
                    else if (Math.Abs((int)pos.Groundspeed) < ROLLOUT_SPEED)
                    {
                        info.TaxiInTime = DateTime.UtcNow;
                        phase = FlightPhase.TaxiIn;
                    }
                    break;

                case FlightPhase.TaxiIn:
                    if (!pos.OnGround)
                        phase = FlightPhase.Enroute;
                    else if (pos.Parked && (Math.Abs((int)pos.Groundspeed) <= 1))
                    {
                        // Parked at the gate with the parking brake set: the flight can be filed.
                        info.GateTime = DateTime.UtcNow;
                        info.GateSimTime = pos.SimTime;
                        info.GateFuel = pos.Fuel;
                        info.GateWeight = pos.Weight;
                        info.FlightComplete = true;
                        phase = FlightPhase.Arrived;
                    }
                    break;

                case FlightPhase.Arrived:
                    if (moving)
                    {
                        // Left the gate again, so the flight is not complete until parked again.
                        info.FlightComplete = false;
                        phase = FlightPhase.TaxiIn;
                    }
                    else if (!pos.EnginesStarted)
                    {
                        info.ShutdownTime = DateTime.UtcNow;
                        info.ShutdownFuel = pos.Fuel;
                        info.ShutdownWeight = pos.Weight;
                        phase = FlightPhase.Shutdown;
                    }
                    break;

                case FlightPhase.Shutdown:
                    // Complete once the engines stay off and passengers and baggage are off.
                    if (pos.EnginesStarted)
                        phase = FlightPhase.Arrived;
                    else if (!pos.HasGroundOperation(GroundStatus.DeBoarding | GroundStatus.DeBaggage))
                        phase = FlightPhase.Complete;
                    break;
            }

            if (!pos.OnGround)
                _lastAirborne = pos;

            if (phase == info.CurrentPhase)
                return false;

            info.CurrentPhase = phase;
            pos.Phase = phase;
            return true;
        }

        private static void RecordTaxiOut(FlightData info, PositionData pos)
        {
            // Only the first movement after the start counts.
            if (info.TaxiOutTime > info.StartTime)
                return;

            info.TaxiOutTime = DateTime.UtcNow;
            info.TaxiFuel = pos.Fuel;
            info.TaxiWeight = pos.Weight;
        }

        private static void RecordTakeoff(FlightData info, PositionData pos)
        {
            info.TakeoffTime = DateTime.UtcNow;
            info.TakeoffSpeed = pos.Airspeed;
            info.TakeoffFuel = pos.Fuel;
            info.TakeoffWeight = pos.Weight;
            info.TakeoffN1 = pos.AverageN1;
            info.TakeoffLocation = new GeoPosition(pos.Latitude, pos.Longitude, pos.AltitudeMSL);
            info.TakeoffHeading = pos.Heading;
            _lastAirborne = pos;
        }

        private static void RecordLanding(FlightData info, PositionData pos)
        {
            // The simulator's touchdown values win; otherwise the last airborne sink rate is used,
            // since the rate on the ground is already near zero.
            // TouchdownSpeed is the sink rate at touchdown, in feet per minute.
            int vSpeed = (pos.TouchdownSpeed != 0) ? pos.TouchdownSpeed : pos.VerticalSpeed;
            if ((vSpeed >= 0) && (_lastAirborne != null))
                vSpeed = _lastAirborne.VerticalSpeed;

            info.LandingTime = DateTime.UtcNow;
            info.LandingSpeed = pos.Airspeed;
            info.LandingVSpeed = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, vSpeed));
            info.LandingG = (pos.TouchdownG != 0) ? pos.TouchdownG : pos.GForce;
            info.LandingFuel = pos.Fuel;
            info.LandingWeight = pos.Weight;
            info.LandingN1 = pos.AverageN1;
            info.LandingLocation = new GeoPosition(pos.Latitude, pos.Longitude, pos.AltitudeMSL);
            info.LandingHeading = pos.Heading;
            info.LandingCategory = ILSCategory.Categorize(pos.Visibility, pos.Ceiling);

            if (Main.config.ShowLandingSpeed)
            {
                string msg = string.Format("Touchdown at {0} knots, {1} feet/min", info.LandingSpeed, info.LandingVSpeed);
                Forms.Main?.ShowMessage(msg, MsgColors.SysMsgColor, true);
                Main.config.SimBridge?.ShowMessage(msg, false, 10);
            }
        }
    }
}
