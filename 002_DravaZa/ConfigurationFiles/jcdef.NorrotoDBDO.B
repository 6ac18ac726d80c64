<?xml version="1.0" encoding="utf-8"?>
<Definitions>
  <ReleaseName>NorrotoDBDO.1</ReleaseName>
  <Groups>
    <Group name="Settings">
      <Group name="General">
        <EditInfo item="spDBDO_UnitName"/>
        <EditInfo item="apDBDO_BlowdownIntervalMin"/>
        <EditInfo item="apDBDO_BlowdownDurationSec"/>
      </Group>
    </Group>
  </Groups>
</Definitions>
